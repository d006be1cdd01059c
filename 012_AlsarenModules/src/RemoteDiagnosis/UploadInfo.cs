/*
 * Gathers what one remote-diagnosis upload needs: exam identifiers, a display label for the
 * application, the clip image id, whether it is a movie, and patient data in the SDK's PatientInfo
 * shape. One constructor takes these values ready-made; the other derives them from an ExamInfo
 * and ApplicationInfo, reading accession and work-order numbers from the exam's extra info and
 * copying the patient plus any obstetric, urology and gynaecology details. TerminalRecordId alone
 * stays settable after construction.
 */
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.vCloud.SDK.Lorvizo.Entities;
using PatientInfo = Alsaren.vCloud.SDK.Lorvizo.Entities.PatientInfo;
using PatientOBInfo = Alsaren.vCloud.SDK.Lorvizo.Entities.PatientOBInfo;
using PatientURInfo = Alsaren.vCloud.SDK.Lorvizo.Entities.PatientURInfo;
using PatientGYNInfo = Alsaren.vCloud.SDK.Lorvizo.Entities.PatientGYNInfo;

namespace Alsaren.Modules.RemoteDiagnosis
{
    class UploadInfo
    {
        public bool Movie { get; private set; }
        public string Application { get; private set; }
        public string ExamId { get; private set; }
        public string WorkOrderId { get; private set; }
        public string AccessionNumber { get; private set; }
        /// <summary>
        /// Publicly settable, unlike the rest; the ExamInfo constructor never assigns it, so it
        /// stays null there until a caller sets it.
        /// </summary>
        public string TerminalRecordId { get; set; }
        
        public PatientInfo PatientInfo { get; private set;}
        public string ClipImageId { get; private set; }

        public UploadInfo(string examId, string workOrderId, string accessionNumber, string application,
            string terminalRecordId, PatientInfo patientInfo, string clipImageId, bool movie)
        {
            ExamId = examId;
            WorkOrderId = workOrderId;
            AccessionNumber = accessionNumber;
            Application = application;
            TerminalRecordId = terminalRecordId;
            PatientInfo = patientInfo;
            ClipImageId = clipImageId;
            Movie = movie;
        }

        /// <summary>
        /// A null exam gives empty-string identifiers and a null PatientInfo, but application must
        /// not be null since its names are read unconditionally; when exam is given, exam.Patient
        /// is read without a check.
        /// </summary>
        public UploadInfo(ExamInfo exam, ApplicationInfo application, string clipImageId, bool movie)
        {
            ExamId = exam != null ? exam.ExamId : string.Empty;
            AccessionNumber = exam == null ? string.Empty : RdUploadInfoUtility.GetAtrributeValue(exam.ExtraInfo, "AccessionNumber");
            WorkOrderId = exam == null ? string.Empty : RdUploadInfoUtility.GetAtrributeValue(exam.ExtraInfo, "WorkOrderId");

            // Joins the translated probe, category and application names with hyphens, so probe P,
            // category C and name N give "P-C-N" once each part is translated.
            Application= string.Format("{0}-{1}-{2}", 
                TranslateHelper.Translate(application.ProbeName, true, false),
                TranslateHelper.Translate(application.CategoryName, true, false),
                TranslateHelper.Translate(application.Name, true,false));
        
            ClipImageId = clipImageId;
            Movie = movie;

            if (exam != null)
            {
                // Id and Description are left empty, and the exam's family name becomes LastName.
                var patientInfo = new PatientInfo
                                        {
                                            Id = string.Empty,
                                            PatientId = exam.Patient.PatientId,
                                            Description = string.Empty,
                                            FirstName = exam.Patient.FirstName,
                                            LastName = exam.Patient.FamilyName,
                                            Birthday = exam.Patient.BirthDay,
                                            IsMale = exam.Patient.IsMale
                                        };

                // Each optional section is filled only when the exam carries it; otherwise the
                // matching property is not set here.
                if (exam.GeneralInfo != null)
                {
                    patientInfo.Weight = exam.GeneralInfo.Weight;
                    patientInfo.Height = exam.GeneralInfo.Height;
                }

                if (exam.OBInfo != null)
                {
                    // The gestational age origin is converted to its integer value before it is
                    // stored.
                    patientInfo.PatientObInfo = new PatientOBInfo
                                                    {
                                                        BBT = exam.OBInfo.BBT,
                                                        EstimateDueDate = exam.OBInfo.EstimateDueDate,
                                                        FetusNumber = exam.OBInfo.FetusNumber,
                                                        GestationalAge = exam.OBInfo.GestationalAge,
                                                        GestationalAgeOrigin = (int) exam.OBInfo.GestationalAgeOrigin,
                                                        AB = exam.OBInfo.AB,
                                                        Ectopic = exam.OBInfo.Ectopic,
                                                        Gravida = exam.OBInfo.Gravida,
                                                        LMP = exam.OBInfo.LMP,
                                                        Para = exam.OBInfo.Para
                                                    };
                }

                if (exam.URInfo != null)
                {
                    patientInfo.PatientUrInfo = new PatientURInfo
                                                    {
                                                        PPSACoefficient = exam.URInfo.PPSACoefficient,
                                                        PSA = exam.URInfo.PSA
                                                    };

                }

                if (exam.GYNInfo != null)
                {
                    // Copies the same pregnancy-history fields as the obstetric section (AB,
                    // Ectopic, Gravida, LMP, Para) without the pregnancy-specific ones.
                    patientInfo.PatientGynInfo = new PatientGYNInfo
                                                     {
                                                         AB = exam.GYNInfo.AB,
                                                         Ectopic = exam.GYNInfo.Ectopic,
                                                         Gravida = exam.GYNInfo.Gravida,
                                                         LMP = exam.GYNInfo.LMP,
                                                         Para = exam.GYNInfo.Para
                                                     };

                }

                // PatientInfo is assigned only here, after all sections are filled, so a null exam
                // leaves it null.
                PatientInfo = patientInfo;
            }
        }
    }
}
