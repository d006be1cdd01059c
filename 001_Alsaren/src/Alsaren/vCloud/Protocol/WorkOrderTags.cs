/*
 * Holds the message tags for the work order, patient, diagnosis, doctor and medical record
 * messages as static properties, each a WorkOrderTag that pairs a WorkOrderTagId with a
 * TransferType. The properties stay null until InitializeTags runs. That method builds every tag
 * declared here in one pass and then sets a flag, so later calls return at once. Code that adds or
 * reads elements under these tags therefore needs InitializeTags to have run first.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Every member is static and there is no instance state, so the tags are reached through the
    /// type name; the private setters make InitializeTags the only place in this class that assigns
    /// them.
    /// </summary>
    class WorkOrderTags
    {
        /// <summary>
        /// Becomes true only as the last step of InitializeTags. While it is false, the properties
        /// below may still be null; once it is true, further calls leave the existing tag objects
        /// in place.
        /// </summary>
        static bool _initialized = false;

        /// <summary>
        /// Paging and search fields: PageIndex, PageSize and TotalCount are Integer tags, Keyword
        /// is a String tag and LoadAll is a Bool tag, as InitializeTags sets them.
        /// </summary>
        public static MessageTag PageIndex { get; private set; }
        public static MessageTag PageSize { get; private set; }
        public static MessageTag Keyword { get; private set; }
        public static MessageTag TotalCount { get; private set; }
        public static MessageTag LoadAll { get; private set; }
        public static MessageTag LastUpdateDateTime { get; private set; }
        public static MessageTag CreateTime { get; private set; }
        /// <summary>
        /// Patient fields are scalar tags, mostly String, with GenderType as an Integer and
        /// Birthday and ExpireDate as DateTime, while WorkOrderPatient is a Dictionary-typed tag.
        /// </summary>
        public static MessageTag PatientId { get; private set; }
        public static MessageTag FirstName { get; private set; }
        public static MessageTag LastName { get; private set; }
        public static MessageTag Birthday { get; private set; }
        public static MessageTag GenderType { get; private set; }
        public static MessageTag WorkOrderPatient { get; private set; }
        public static MessageTag Nationality { get; private set; }
        public static MessageTag Address { get; private set; }
        public static MessageTag ExpireDate { get; private set; }
        /// <summary>
        /// PatientImage is typed Binary and PatientImagePath is typed String, so the image and its
        /// path are separate elements under separate tags.
        /// </summary>
        public static MessageTag PatientImage { get; private set; }
        public static MessageTag PatientImagePath { get; private set; }
        public static MessageTag PatientName { get; private set; }

        /// <summary>
        /// A request and its reply, such as GetDiagnosisPackages and GetDiagnosisPackagesSuccess,
        /// are both Dictionary tags. OrganizationIds is a List tag beside the single-value
        /// OrganizationId String tag.
        /// </summary>
        public static MessageTag GetDiagnosisPackages { get; private set; }
        public static MessageTag OrganizationIds { get; private set; }
        public static MessageTag OrganizationId { get; private set; }

        /// <summary>
        /// Diagnosis items use the same layout as the packages and doctors below: a Dictionary tag
        /// for one entry, String tags for its fields, and a plural List tag for the collection.
        /// </summary>
        public static MessageTag GetDiagnosisPackagesSuccess { get; private set; }
        public static MessageTag DiagnosisItem { get; private set; }
        public static MessageTag DiagnosisItemId { get; private set; }
        public static MessageTag DiagnosisItemName { get; private set; }
        public static MessageTag DiagnosisItemDescription { get; private set; }
        public static MessageTag DiagnosisItems { get; private set; }

        public static MessageTag DiagnosisPackage { get; private set; }
        public static MessageTag DiagnosisPackageId { get; private set; }
        public static MessageTag DiagnosisPackageName { get; private set; }
        public static MessageTag DiagnosisPackageDescription { get; private set; }
        public static MessageTag DiagnosisPackages { get; private set; }

        public static MessageTag GetDiagnosisDoctors { get; private set; }
        public static MessageTag DiagnosisDoctor { get; private set; }
        public static MessageTag DiagnosisDoctorId { get; private set; }
        public static MessageTag DiagnosisDoctorName { get; private set; }
        public static MessageTag GetDiagnosisDoctorsSuccess { get; private set; }
        public static MessageTag DiagnosisDoctors { get; private set; }

        /// <summary>
        /// CreateWorkOrder and CreateWorkOrderSuccess are Dictionary tags; DiagnosisPackageIds is a
        /// List tag, and AppointmentTime below is a DateTime tag.
        /// </summary>
        public static MessageTag CreateWorkOrder { get; private set; }
        public static MessageTag CreateWorkOrderSuccess { get; private set; }
        public static MessageTag DiagnosisPackageIds { get; private set; }

        public static MessageTag AppointmentTime { get; private set; }

        public static MessageTag LoadWorkOrders { get; private set; }
        public static MessageTag LoadWorkOrdersSuccess { get; private set; }

        public static MessageTag WorkOrderFilter { get; private set; }

        public static MessageTag StartTime { get; private set; }
        public static MessageTag EndTime { get; private set; }

        /// <summary>
        /// WorkOrder is the Dictionary tag for a single work order and WorkOrders is the List tag
        /// for several. WorkOrderNumber and WorkOrderState are Integer tags, while WorkOrderId is a
        /// String tag.
        /// </summary>
        public static MessageTag WorkOrder { get; private set; }
        public static MessageTag WorkOrderId { get; private set; }
        public static MessageTag WorkOrderDesc { get; private set; }
        public static MessageTag WorkOrderNumber { get; private set; }
        public static MessageTag WorkOrderSourceName { get; private set; }
        public static MessageTag WorkOrderState { get; private set; }
        public static MessageTag WorkOrders { get; private set; }

        public static MessageTag RefreshWorkOrderState { get; private set; }

        public static MessageTag LoadWorkOrder { get; private set; }
        public static MessageTag LoadWorkOrderSuccess { get; private set; }

        /// <summary>
        /// The reply to AddOrGetWorkOrderByPatientId is tagged GetWorkOrderIdSuccess, a name that
        /// does not follow the request-plus-Success pattern used elsewhere; both are Dictionary
        /// tags.
        /// </summary>
        public static MessageTag AddOrGetWorkOrderByPatientId { get; private set; }
        public static MessageTag GetWorkOrderIdSuccess { get; private set; }

        /// <summary>
        /// PatientMedicalHistory and MedicalRecordId are String tags placed among Dictionary
        /// request and reply tags; MedicalRecords, set later, is the List tag for several records.
        /// </summary>
        public static MessageTag CreateMedicalHistoryRecord { get; private set; }
        public static MessageTag PatientMedicalHistory { get; private set; }
        public static MessageTag CreateMedicalHistoryRecordSuccess { get; private set; }
        public static MessageTag MedicalRecordId { get; private set; }

        public static MessageTag GetPatientMedicalRecords { get; private set; }
        public static MessageTag GetPatientMedicalRecordsSuccess { get; private set; }
        public static MessageTag MedicalRecord { get; private set; }
        public static MessageTag MedicalRecords { get; private set; }

        /// <summary>
        /// WorkOrderStates, WorkOrderSources and TerminalIds are List tags, the plural forms of
        /// WorkOrderState, WorkOrderSource and TerminalId, which each carry a single value.
        /// </summary>
        public static MessageTag WorkOrderSource { get; private set; }
        public static MessageTag WorkOrderStates { get; private set; }
        public static MessageTag WorkOrderSources { get; private set; }
        public static MessageTag TerminalIds { get; private set; }
        public static MessageTag TerminalId { get; private set; }
        public static MessageTag SourceId { get; private set; }
        public static MessageTag SourceName { get; private set; }
        public static MessageTag GetUsersByOrganization { get; private set; }
        public static MessageTag GetUsersByOrganizationSuccess { get; private set; }

        /// <summary>
        /// The replies to RemoveWorkOrder and FindPatientName end in Result rather than Success;
        /// both kinds are Dictionary tags like the other replies.
        /// </summary>
        public static MessageTag RemoveWorkOrder { get; private set; }
        public static MessageTag RemoveWorkOrderResult { get; private set; }

        /// <summary>
        /// AppointmentTimes is a List tag for the collection, while CurrentServerDateTime is a
        /// standalone DateTime tag.
        /// </summary>
        public static MessageTag GetAppointmentTimes { get; private set; }
        public static MessageTag GetAppointmentTimesSuccess { get; private set; }
        public static MessageTag AppointmentTimes { get; private set; }

        public static MessageTag CurrentServerDateTime { get; private set; }

        public static MessageTag GetOrganizationExtendedInfo { get; private set; }
        public static MessageTag GetOrganizationExtendedInfoSuccess { get; private set; }

        /// <summary>
        /// MaxWorkOrderNumber is an Integer tag, the same transfer type as WorkOrderNumber.
        /// </summary>
        public static MessageTag MaxWorkOrderNumber { get; private set; }

        public static MessageTag UpdateWorkOrder { get; private set; }
        public static MessageTag UpdateWorkOrderSuccess { get; private set; }

        public static MessageTag LoadDiagnosisResultsByWorkOrderId { get; private set; }
        public static MessageTag UserId { get; private set; }

        public static MessageTag LoadDiagnosisPackagesWithTerminalId { get; private set; }
        public static MessageTag LoadDiagnosisPackagesWithTerminalIdSuccess { get; private set; }
        /// <summary>
        /// DiagnosisPackageInfo is a Dictionary tag distinct from DiagnosisPackage, so elements
        /// under one are not found under the other.
        /// </summary>
        public static MessageTag DiagnosisPackageInfo { get; private set; }

        public static MessageTag FindPatientName { get; private set; }
        public static MessageTag FindPatientNameResult { get; private set; }

        /// <summary>
        /// Builds every tag property declared above in one pass, each from its WorkOrderTagId and a
        /// TransferType. Call it before creating or converting any message that uses these tags,
        /// because until then the properties read as null. It is internal, so only code in the same
        /// assembly can run it.
        /// </summary>
        internal static void InitializeTags()
        {
            // With this guard, a second call rebuilds nothing, so any tag objects already held by
            // messages are the same instances the properties still return.
            if (!_initialized)
            {
                // Each new WorkOrderTag is stored in a MessageTag property, so WorkOrderTag must
                // be assignable to MessageTag. The second argument records the element kind for
                // the tag; for example, CreateTime is DateTime and PageIndex is Integer.
                CreateTime = new WorkOrderTag(WorkOrderTagId.CreateTime, TransferType.DateTime);
                LastUpdateDateTime = new WorkOrderTag(WorkOrderTagId.LastUpdateDateTime, TransferType.DateTime);
                PageIndex = new WorkOrderTag(WorkOrderTagId.PageIndex, TransferType.Integer);
                PageSize = new WorkOrderTag(WorkOrderTagId.PageSize, TransferType.Integer);
                TotalCount = new WorkOrderTag(WorkOrderTagId.TotalCount, TransferType.Integer);
                Keyword = new WorkOrderTag(WorkOrderTagId.Keyword, TransferType.String);
                LoadAll = new WorkOrderTag(WorkOrderTagId.LoadAll, TransferType.Bool);

                WorkOrderPatient = new WorkOrderTag(WorkOrderTagId.WorkOrderPatient, TransferType.Dictionary);

                PatientId = new WorkOrderTag(WorkOrderTagId.PatientId, TransferType.String);
                FirstName = new WorkOrderTag(WorkOrderTagId.FirstName, TransferType.String);
                LastName = new WorkOrderTag(WorkOrderTagId.LastName, TransferType.String);
                GenderType = new WorkOrderTag(WorkOrderTagId.GenderType, TransferType.Integer);
                Birthday = new WorkOrderTag(WorkOrderTagId.Birthday, TransferType.DateTime);
                ExpireDate = new WorkOrderTag(WorkOrderTagId.ExpireDate, TransferType.DateTime);
                Nationality = new WorkOrderTag(WorkOrderTagId.Nationality, TransferType.String);
                Address = new WorkOrderTag(WorkOrderTagId.Address, TransferType.String);
                PatientImagePath = new WorkOrderTag(WorkOrderTagId.PatientImagePath, TransferType.String);
                // PatientImage is the only tag in this method created with TransferType.Binary.
                PatientImage = new WorkOrderTag(WorkOrderTagId.PatientImage, TransferType.Binary);
                PatientName = new WorkOrderTag(WorkOrderTagId.PatientName, TransferType.String);

                // Work order scalar fields: the id, description and source name are String tags,
                // while WorkOrderNumber is an Integer tag.
                WorkOrderId = new WorkOrderTag(WorkOrderTagId.WorkOrderId, TransferType.String);
                WorkOrderDesc = new WorkOrderTag(WorkOrderTagId.WorkOrderDesc, TransferType.String);
                WorkOrderNumber = new WorkOrderTag(WorkOrderTagId.WorkOrderNumber, TransferType.Integer);
                WorkOrderSourceName = new WorkOrderTag(WorkOrderTagId.WorkOrderSourceName, TransferType.String);


                // The request tag is a Dictionary, and the organization ids it may hold are a List
                // tag of which OrganizationId is the single-value form.
                GetDiagnosisPackages = new WorkOrderTag(WorkOrderTagId.GetDiagnosisPackages, TransferType.Dictionary);
                OrganizationIds = new WorkOrderTag(WorkOrderTagId.OrganizationIds, TransferType.List);
                OrganizationId = new WorkOrderTag(WorkOrderTagId.OrganizationId, TransferType.String);

                // The reply and single-entry tags are Dictionary tags, while DiagnosisItems,
                // DiagnosisPackages and DiagnosisDoctors in the next groups are List tags.
                GetDiagnosisPackagesSuccess = new WorkOrderTag(WorkOrderTagId.GetDiagnosisPackagesSuccess, TransferType.Dictionary);
                DiagnosisItem = new WorkOrderTag(WorkOrderTagId.DiagnosisItem, TransferType.Dictionary);
                DiagnosisItemId = new WorkOrderTag(WorkOrderTagId.DiagnosisItemId, TransferType.String);
                DiagnosisItemName = new WorkOrderTag(WorkOrderTagId.DiagnosisItemName, TransferType.String);
                DiagnosisItemDescription = new WorkOrderTag(WorkOrderTagId.DiagnosisItemDescription, TransferType.String);
                DiagnosisItems = new WorkOrderTag(WorkOrderTagId.DiagnosisItems, TransferType.List);

                DiagnosisPackage = new WorkOrderTag(WorkOrderTagId.DiagnosisPackage, TransferType.Dictionary);
                DiagnosisPackageId = new WorkOrderTag(WorkOrderTagId.DiagnosisPackageId, TransferType.String);
                DiagnosisPackageName = new WorkOrderTag(WorkOrderTagId.DiagnosisPackageName, TransferType.String);
                DiagnosisPackageDescription = new WorkOrderTag(WorkOrderTagId.DiagnosisPackageDescription, TransferType.String);
                DiagnosisPackages = new WorkOrderTag(WorkOrderTagId.DiagnosisPackages, TransferType.List);

                GetDiagnosisDoctors = new WorkOrderTag(WorkOrderTagId.GetDiagnosisDoctors, TransferType.Dictionary);
                DiagnosisDoctor = new WorkOrderTag(WorkOrderTagId.DiagnosisDoctor, TransferType.Dictionary);
                DiagnosisDoctorId = new WorkOrderTag(WorkOrderTagId.DiagnosisDoctorId, TransferType.String);
                DiagnosisDoctorName = new WorkOrderTag(WorkOrderTagId.DiagnosisDoctorName, TransferType.String);
                GetDiagnosisDoctorsSuccess = new WorkOrderTag(WorkOrderTagId.GetDiagnosisDoctorsSuccess, TransferType.Dictionary);
                DiagnosisDoctors = new WorkOrderTag(WorkOrderTagId.DiagnosisDoctors, TransferType.List);

                // The create request and its reply are both Dictionary tags, built just like the
                // other request and reply pairs.
                CreateWorkOrder = new WorkOrderTag(WorkOrderTagId.CreateWorkOrder, TransferType.Dictionary);
                CreateWorkOrderSuccess = new WorkOrderTag(WorkOrderTagId.CreateWorkOrderSuccess, TransferType.Dictionary);


                WorkOrderPatient = new WorkOrderTag(WorkOrderTagId.WorkOrderPatient, TransferType.Dictionary);

                DiagnosisPackageIds = new WorkOrderTag(WorkOrderTagId.DiagnosisPackageIds, TransferType.List);

                AppointmentTime = new WorkOrderTag(WorkOrderTagId.AppointmentTime, TransferType.DateTime);

                // LoadWorkOrders and LoadWorkOrdersSuccess form one request and reply pair, and
                // WorkOrderFilter is a separate Dictionary tag next to them.
                LoadWorkOrders = new WorkOrderTag(WorkOrderTagId.LoadWorkOrders, TransferType.Dictionary);
                LoadWorkOrdersSuccess = new WorkOrderTag(WorkOrderTagId.LoadWorkOrdersSuccess, TransferType.Dictionary);

                WorkOrderFilter = new WorkOrderTag(WorkOrderTagId.WorkOrderFilter, TransferType.Dictionary);

                // StartTime and EndTime are both DateTime tags, the same transfer type as
                // CreateTime and AppointmentTime.
                StartTime = new WorkOrderTag(WorkOrderTagId.StartTime, TransferType.DateTime);
                EndTime = new WorkOrderTag(WorkOrderTagId.EndTime, TransferType.DateTime);

                WorkOrder = new WorkOrderTag(WorkOrderTagId.WorkOrder, TransferType.Dictionary);
                // WorkOrderState is an Integer tag, while WorkOrderStates, created later, is a
                // List tag, so a single state and a set of states never share a tag.
                WorkOrderState = new WorkOrderTag(WorkOrderTagId.WorkOrderState, TransferType.Integer);
                WorkOrders = new WorkOrderTag(WorkOrderTagId.WorkOrders, TransferType.List);

                RefreshWorkOrderState = new WorkOrderTag(WorkOrderTagId.RefreshWorkOrderState, TransferType.Dictionary);

                LoadWorkOrder = new WorkOrderTag(WorkOrderTagId.LoadWorkOrder, TransferType.Dictionary);
                LoadWorkOrderSuccess = new WorkOrderTag(WorkOrderTagId.LoadWorkOrderSuccess, TransferType.Dictionary);

                AddOrGetWorkOrderByPatientId = new WorkOrderTag(WorkOrderTagId.AddOrGetWorkOrderByPatientId, TransferType.Dictionary);
                GetWorkOrderIdSuccess = new WorkOrderTag(WorkOrderTagId.GetWorkOrderIdSuccess, TransferType.Dictionary);

                CreateMedicalHistoryRecord = new WorkOrderTag(WorkOrderTagId.CreateMedicalHistoryRecord, TransferType.Dictionary);
                // PatientMedicalHistory is a plain String tag, unlike the Dictionary tags around
                // it for the request and its reply.
                PatientMedicalHistory = new WorkOrderTag(WorkOrderTagId.PatientMedicalHistory, TransferType.String);
                CreateMedicalHistoryRecordSuccess = new WorkOrderTag(WorkOrderTagId.CreateMedicalHistoryRecordSuccess, TransferType.Dictionary);
                MedicalRecordId = new WorkOrderTag(WorkOrderTagId.MedicalRecordId, TransferType.String);

                GetPatientMedicalRecords = new WorkOrderTag(WorkOrderTagId.GetPatientMedicalRecords, TransferType.Dictionary);
                GetPatientMedicalRecordsSuccess = new WorkOrderTag(WorkOrderTagId.GetPatientMedicalRecordsSuccess, TransferType.Dictionary);
                MedicalRecord = new WorkOrderTag(WorkOrderTagId.MedicalRecord, TransferType.Dictionary);
                MedicalRecords = new WorkOrderTag(WorkOrderTagId.MedicalRecords, TransferType.List);

                // WorkOrderSource is an Integer tag, while SourceId and SourceName below are
                // String tags; the plural tags in this group are List tags.
                WorkOrderSource = new WorkOrderTag(WorkOrderTagId.WorkOrderSource, TransferType.Integer);
                WorkOrderSources = new WorkOrderTag(WorkOrderTagId.WorkOrderSources, TransferType.List);
                WorkOrderStates = new WorkOrderTag(WorkOrderTagId.WorkOrderStates, TransferType.List);
                TerminalIds = new WorkOrderTag(WorkOrderTagId.TerminalIds, TransferType.List);
                TerminalId = new WorkOrderTag(WorkOrderTagId.TerminalId, TransferType.String);
                SourceId = new WorkOrderTag(WorkOrderTagId.SourceId, TransferType.String);
                SourceName = new WorkOrderTag(WorkOrderTagId.SourceName, TransferType.String);
                GetUsersByOrganization = new WorkOrderTag(WorkOrderTagId.GetUsersByOrganization, TransferType.Dictionary);
                GetUsersByOrganizationSuccess = new WorkOrderTag(WorkOrderTagId.GetUsersByOrganizationSuccess, TransferType.Dictionary);

                RemoveWorkOrder = new WorkOrderTag(WorkOrderTagId.RemoveWorkOrder, TransferType.Dictionary);
                RemoveWorkOrderResult = new WorkOrderTag(WorkOrderTagId.RemoveWorkOrderResult, TransferType.Dictionary);

                GetAppointmentTimes = new WorkOrderTag(WorkOrderTagId.GetAppointmentTimes, TransferType.Dictionary);
                GetAppointmentTimesSuccess = new WorkOrderTag(WorkOrderTagId.GetAppointmentTimesSuccess, TransferType.Dictionary);
                AppointmentTimes = new WorkOrderTag(WorkOrderTagId.AppointmentTimes, TransferType.List);

                // CurrentServerDateTime is a standalone DateTime tag, not part of a Dictionary
                // pair.
                CurrentServerDateTime = new WorkOrderTag(WorkOrderTagId.CurrentServerDateTime, TransferType.DateTime);

                GetOrganizationExtendedInfo = new WorkOrderTag(WorkOrderTagId.GetOrganizationExtendedInfo, TransferType.Dictionary);
                GetOrganizationExtendedInfoSuccess = new WorkOrderTag(WorkOrderTagId.GetOrganizationExtendedInfoSuccess, TransferType.Dictionary);

                // MaxWorkOrderNumber is an Integer tag, the same transfer type as WorkOrderNumber
                // above.
                MaxWorkOrderNumber = new WorkOrderTag(WorkOrderTagId.MaxWorkOrderNumber, TransferType.Integer);

                UpdateWorkOrder = new WorkOrderTag(WorkOrderTagId.UpdateWorkOrder, TransferType.Dictionary);
                UpdateWorkOrderSuccess = new WorkOrderTag(WorkOrderTagId.UpdateWorkOrderSuccess, TransferType.Dictionary);

                LoadDiagnosisResultsByWorkOrderId = new WorkOrderTag(WorkOrderTagId.LoadDiagnosisResultsByWorkOrderId, TransferType.Dictionary);
                // UserId is a String tag, the same transfer type as the other id tags such as
                // WorkOrderId and TerminalId.
                UserId = new WorkOrderTag(WorkOrderTagId.UserId, TransferType.String);

                LoadDiagnosisPackagesWithTerminalId = new WorkOrderTag(WorkOrderTagId.LoadDiagnosisPackagesWithTerminalId, TransferType.Dictionary);
                LoadDiagnosisPackagesWithTerminalIdSuccess = new WorkOrderTag(WorkOrderTagId.LoadDiagnosisPackagesWithTerminalIdSuccess, TransferType.Dictionary);
                // DiagnosisPackageInfo is created as a Dictionary tag alongside the terminal-based
                // package request and reply.
                DiagnosisPackageInfo = new WorkOrderTag(WorkOrderTagId.DiagnosisPackageInfo, TransferType.Dictionary);

                FindPatientName = new WorkOrderTag(WorkOrderTagId.FindPatientName, TransferType.Dictionary);
                FindPatientNameResult = new WorkOrderTag(WorkOrderTagId.FindPatientNameResult, TransferType.Dictionary);

                // The flag is set only after every assignment above has run. If a WorkOrderTag
                // constructor throws part way through, the flag stays false and the next call runs
                // the whole block again, replacing the tags already built.
                _initialized = true;
            }
        }
    }
}
