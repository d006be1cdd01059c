/*
 * Defines the client work-order protocol messages: a paging base, state refresh, removal request
 * and result, diagnosis item and package messages, and a work-order filter. Each type is a
 * DictionaryMessage created with its own WorkOrderTags type tag. Its value constructor sets each
 * read-only property and adds a matching typed element (string, integer, date-time or list) under
 * a WorkOrderTags key. A second constructor rebuilds the same properties from a received Message
 * by reading those keys back, so both constructors must use identical keys and element types. The
 * static Convert methods check the message tag first and return null on a mismatch, so a caller
 * can try several types against one Message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// Both constructors are protected and the class has no Convert, so only a derived type can
    /// create it; the derived type supplies the message tag, while this base always writes the page
    /// index, page size and keyword elements.
    /// </summary>
    class PagedCollectionRequest : DictionaryMessage
    {
        public int PageIndex { get; }

        public int PageSize { get; }

        public string Keyword { get; }

        /// <summary>
        /// Page index and size are stored as given, with no range or sign check, and all three
        /// values are added as elements even when the keyword is null or empty.
        /// </summary>
        protected PagedCollectionRequest(MessageTag tag, int pageIndex, int pageSize, string keyword) : base(tag)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
            Keyword = keyword;

            AddMessage(WorkOrderTags.PageIndex, new IntegerElement(pageIndex));
            AddMessage(WorkOrderTags.PageSize, new IntegerElement(pageSize));
            AddMessage(WorkOrderTags.Keyword, new StringElement(keyword));
        }

        /// <summary>
        /// Reads the same three keys that the value constructor writes; a message built elsewhere
        /// must carry all three with matching element types for the casts inside GetElement to line
        /// up.
        /// </summary>
        protected PagedCollectionRequest(Message message) : base(message)
        {
            PageIndex = GetElement<IntegerElement>(WorkOrderTags.PageIndex).Value;
            PageSize = GetElement<IntegerElement>(WorkOrderTags.PageSize).Value;
            Keyword = GetElement<StringElement>(WorkOrderTags.Keyword).Value;
        }
    }

    class RefreshWorkOrderStateRequest : DictionaryMessage
    {
        public string WorkOrderId { get; }

        public string TerminalId { get; }

        public WorkOrderState State { get; }

        /// <summary>
        /// Identifies one work order on one terminal and carries the state to record for it,
        /// writing the three values under their own keys.
        /// </summary>
        public RefreshWorkOrderStateRequest(string workOrderId, string terminalId, WorkOrderState state) : base(WorkOrderTags.RefreshWorkOrderState)
        {
            WorkOrderId = workOrderId;
            TerminalId = terminalId;
            State = state;

            AddMessage(WorkOrderTags.WorkOrderId, new StringElement(workOrderId));
            AddMessage(WorkOrderTags.TerminalId, new StringElement(terminalId));
            // The enum travels as its integer value; on reading it is cast back without
            // validation, so an integer with no named WorkOrderState member still yields a
            // WorkOrderState value.
            AddMessage(WorkOrderTags.WorkOrderState, new IntegerElement((int)state));
        }

        protected RefreshWorkOrderStateRequest(Message message) : base(message)
        {
            WorkOrderId = GetElement<StringElement>(WorkOrderTags.WorkOrderId).Value;
            TerminalId = GetElement<StringElement>(WorkOrderTags.TerminalId).Value;
            State = (WorkOrderState)GetElement<IntegerElement>(WorkOrderTags.WorkOrderState).Value;
        }

        /// <summary>
        /// A message whose tag is not RefreshWorkOrderState gives null rather than an exception;
        /// only a matching tag reaches the protected reading constructor.
        /// </summary>
        public static RefreshWorkOrderStateRequest Convert(Message message)
        {
            if (message.Tag != WorkOrderTags.RefreshWorkOrderState)
                return null;

            return new RefreshWorkOrderStateRequest(message);
        }
    }

    class RemoveWorkOrderRequest : DictionaryMessage
    {
        public string WorkOrderId { get; }

        public RemoveWorkOrderRequest(string workOrderId) : base(WorkOrderTags.RemoveWorkOrder)
        {
            WorkOrderId = workOrderId;
            AddMessage(WorkOrderTags.WorkOrderId, new StringElement(workOrderId));
        }

        /// <summary>
        /// This reading constructor is public and performs no tag check of its own; Convert is the
        /// path that compares the tag before calling it.
        /// </summary>
        public RemoveWorkOrderRequest(Message message) : base(message)
        {
            WorkOrderId = GetElement<StringElement>(WorkOrderTags.WorkOrderId).Value;
        }

        public static RemoveWorkOrderRequest Convert(Message message)
        {
            if (message.Tag != WorkOrderTags.RemoveWorkOrder)
                return null;

            return new RemoveWorkOrderRequest(message);
        }
    }

    /// <summary>
    /// Reply to a removal request that reports a single WorkOrderState, stored as an integer
    /// element like in RefreshWorkOrderStateRequest.
    /// </summary>
    class RemoveWorkOrderResult : DictionaryMessage
    {
        public WorkOrderState WorkOrderState { get; }

        public RemoveWorkOrderResult(WorkOrderState workOrderState) : base(WorkOrderTags.RemoveWorkOrderResult)
        {
            WorkOrderState = workOrderState;
            AddMessage(WorkOrderTags.WorkOrderState, new IntegerElement((int)workOrderState));
        }

        public RemoveWorkOrderResult(Message message) : base(message)
        {
            WorkOrderState = (WorkOrderState)GetElement<IntegerElement>(WorkOrderTags.WorkOrderState).Value;
        }

        public static RemoveWorkOrderResult Convert(Message message)
        {
            if (message.Tag != WorkOrderTags.RemoveWorkOrderResult)
                return null;

            return new RemoveWorkOrderResult(message);
        }
    }

    public class WorkOrderDiagItmMessage : DictionaryMessage
    {
        public string Id { get; }

        public string Name { get; }

        public string Description { get; }

        /// <summary>
        /// Description is optional, but its element is added in every case, so the reading
        /// constructor always finds all three keys on messages built here.
        /// </summary>
        public WorkOrderDiagItmMessage(string id, string name, string description = "") : base(WorkOrderTags.DiagnosisItem)
        {
            Id = id;
            AddMessage(WorkOrderTags.DiagnosisItemId, new StringElement(id));

            Name = name;
            AddMessage(WorkOrderTags.DiagnosisItemName, new StringElement(name));

            Description = description;
            AddMessage(WorkOrderTags.DiagnosisItemDescription, new StringElement(description));
        }

        protected WorkOrderDiagItmMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(WorkOrderTags.DiagnosisItemId).Value;
            Name = GetElement<StringElement>(WorkOrderTags.DiagnosisItemName).Value;
            Description = GetElement<StringElement>(WorkOrderTags.DiagnosisItemDescription).Value;
        }

        public static WorkOrderDiagItmMessage Convert(Message message)
        {
            if (message.Tag != WorkOrderTags.DiagnosisItem)
                return null;

            return new WorkOrderDiagItmMessage(message);
        }
    }

    /// <summary>
    /// Uses the same id, name and description keys as WorkOrderDiagPkgMessage but its own
    /// DiagnosisPackageInfo tag and no item list, so Convert on either type rejects the other.
    /// </summary>
    public class DiagosisPackageInfoMessage : DictionaryMessage
    {
        public string Id { get; }

        public string Name { get; }

        public string Description { get; }

        public DiagosisPackageInfoMessage(string id, string name, string description) : base(WorkOrderTags.DiagnosisPackageInfo)
        {
            Id = id;
            Name = name;
            Description = description;

            AddMessage(WorkOrderTags.DiagnosisPackageId, new StringElement(id));
            AddMessage(WorkOrderTags.DiagnosisPackageName, new StringElement(name));
            AddMessage(WorkOrderTags.DiagnosisPackageDescription, new StringElement(description));
        }

        protected DiagosisPackageInfoMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(WorkOrderTags.DiagnosisPackageId).Value;
            Name = GetElement<StringElement>(WorkOrderTags.DiagnosisPackageName).Value;
            Description = GetElement<StringElement>(WorkOrderTags.DiagnosisPackageDescription).Value;
        }

        public static DiagosisPackageInfoMessage Convert(Message message)
        {
            if (message.Tag != WorkOrderTags.DiagnosisPackageInfo)
                return null;

            return new DiagosisPackageInfoMessage(message);
        }
    }

    public class WorkOrderDiagPkgMessage : DictionaryMessage
    {
        public string Id { get; }

        public string Name { get; }

        public string Description { get; }

        public string OrganizationId { get; }

        public IReadOnlyList<WorkOrderDiagItmMessage> DiagnosisItems { get; }

        /// <summary>
        /// Writes the four package fields, then wraps every supplied item in one ListElement stored
        /// under DiagnosisItems; a null diagnosisItems sequence makes the foreach throw
        /// NullReferenceException.
        /// </summary>
        public WorkOrderDiagPkgMessage(string id, string name, string description, string organizationId, IEnumerable<WorkOrderDiagItmMessage> diagnosisItems) : base(WorkOrderTags.DiagnosisPackage)
        {
            Id = id;
            Name = name;
            Description = description;
            OrganizationId = organizationId;

            AddMessage(WorkOrderTags.DiagnosisPackageId, new StringElement(id));
            AddMessage(WorkOrderTags.DiagnosisPackageName, new StringElement(name));
            AddMessage(WorkOrderTags.DiagnosisPackageDescription, new StringElement(description));
            AddMessage(WorkOrderTags.OrganizationId, new StringElement(organizationId));

            // Each item message is added to the list whole, keeping its own DiagnosisItem tag,
            // which is what lets the Convert calls in both constructors read it back.
            var diagItms = new ListElement();
            foreach (var p in diagnosisItems)
            {
                diagItms.AddMessage(p);
            }
            // DiagnosisItems is rebuilt from the list's stored entries through
            // WorkOrderDiagItmMessage.Convert rather than copied from the input, so the sender and
            // receiver sides produce the property the same way; an entry whose tag is not
            // DiagnosisItem would appear as null.
            DiagnosisItems = new List<WorkOrderDiagItmMessage>(diagItms.Value.Select(WorkOrderDiagItmMessage.Convert).ToList());
            AddMessage(WorkOrderTags.DiagnosisItems, diagItms);
        }

        protected WorkOrderDiagPkgMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(WorkOrderTags.DiagnosisPackageId).Value;
            Name = GetElement<StringElement>(WorkOrderTags.DiagnosisPackageName).Value;
            Description = GetElement<StringElement>(WorkOrderTags.DiagnosisPackageDescription).Value;
            OrganizationId = GetElement<StringElement>(WorkOrderTags.OrganizationId).Value;
            // Mirrors the value constructor: reads the list under DiagnosisItems and converts each
            // entry, giving an empty list when the package carried no items.
            DiagnosisItems = new List<WorkOrderDiagItmMessage>(GetElement<ListElement>(WorkOrderTags.DiagnosisItems).Value.Select(WorkOrderDiagItmMessage.Convert).ToList());
        }

        public static WorkOrderDiagPkgMessage Convert(Message message)
        {
            if (message.Tag != WorkOrderTags.DiagnosisPackage)
                return null;

            return new WorkOrderDiagPkgMessage(message);
        }
    }

    /// <summary>
    /// Query criteria for work orders: a time window, three text fields, and four lists narrowing
    /// by source, state, organization and terminal.
    /// </summary>
    public class WorkOrderFilterMessage : DictionaryMessage
    {
        /// <summary>
        /// The scalar properties have public setters, but the elements are added only in the
        /// constructor, so assigning a property later changes the property alone and not the stored
        /// StartTime, EndTime or text elements.
        /// </summary>
        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        public string PatientName { get; set; }

        public string PatientId { get; set; }

        public string SourceName { get; set; }

        public IReadOnlyList<string> OrganizationIds { get; }

        public IReadOnlyList<string> TerminalIds { get; }

        public IReadOnlyList<WorkOrderSource> Sources { get; }

        public IReadOnlyList<WorkOrderState> States { get; }

        /// <summary>
        /// Each list argument is enumerated once; a null sequence throws NullReferenceException,
        /// while an empty one still adds an empty list under its key so the reading constructor
        /// finds it.
        /// </summary>
        public WorkOrderFilterMessage(DateTime startTime, DateTime endTime, string patientName, string patientId, string sourceName,
                                IEnumerable<WorkOrderSource> sources, IEnumerable<WorkOrderState> states, IEnumerable<string> orgIds, IEnumerable<string> trmIds) : base(WorkOrderTags.WorkOrderFilter)
        {
            StartDateTime = startTime;
            AddMessage(WorkOrderTags.StartTime, new DateTimeElement(startTime));

            EndDateTime = endTime;
            AddMessage(WorkOrderTags.EndTime, new DateTimeElement(endTime));

            PatientName = patientName;
            AddMessage(WorkOrderTags.PatientName, new StringElement(patientName));

            PatientId = patientId;
            AddMessage(WorkOrderTags.PatientId, new StringElement(patientId));

            SourceName = sourceName;
            AddMessage(WorkOrderTags.SourceName, new StringElement(sourceName));

            {
                // Each list is built in its own brace block so the local name can be reused;
                // entries carry a per-item tag while the whole list goes under the plural tag.
                var list = new ListElement();
                foreach (var p in sources)
                {
                    list.AddMessage(WorkOrderTags.WorkOrderSource, new IntegerElement((int)p));
                }
                AddMessage(WorkOrderTags.WorkOrderSources, list);
                // Sources is read back from the list just built: two sources A and B become two
                // integer entries tagged WorkOrderSource, and the projection casts each entry's
                // Element to IntegerElement and the value back to WorkOrderSource, giving A and B.
                Sources = new List<WorkOrderSource>(list.Value.Select(x => (WorkOrderSource)((IntegerElement)x.Element).Value).ToList());
            }

            {
                var list = new ListElement();
                foreach (var p in states)
                {
                    list.AddMessage(WorkOrderTags.WorkOrderState, new IntegerElement((int)p));
                }
                AddMessage(WorkOrderTags.WorkOrderStates, list);
                // Same round trip for states: each state is stored as its integer value and cast
                // back, without checking that it names a defined member.
                States = new List<WorkOrderState>(list.Value.Select(x => (WorkOrderState)((IntegerElement)x.Element).Value).ToList());
            }

            {
                var list = new ListElement();
                foreach (var p in orgIds)
                {
                    list.AddMessage(WorkOrderTags.OrganizationId, new StringElement(p));
                }
                AddMessage(WorkOrderTags.OrganizationIds, list);
                // Organization ids are stored as string entries and projected back through
                // StringElement; a null id is passed to StringElement as is.
                OrganizationIds = new List<string>(list.Value.Select(x => ((StringElement)x.Element).Value).ToList());
            }

            {
                var list = new ListElement();
                foreach (var p in trmIds)
                {
                    list.AddMessage(WorkOrderTags.TerminalId, new StringElement(p));
                }
                AddMessage(WorkOrderTags.TerminalIds, list);
                // Terminal ids follow the same string pattern as organization ids, under
                // TerminalId entries and the TerminalIds list key.
                TerminalIds = new List<string>(list.Value.Select(x => ((StringElement)x.Element).Value).ToList());
            }
        }

        /// <summary>
        /// Public and not tag-checked, like RemoveWorkOrderRequest's; it expects all five scalar
        /// keys and all four list keys to be present.
        /// </summary>
        public WorkOrderFilterMessage(Message message) : base(message)
        {
            StartDateTime = GetElement<DateTimeElement>(WorkOrderTags.StartTime).Value;
            EndDateTime = GetElement<DateTimeElement>(WorkOrderTags.EndTime).Value;
            PatientName = GetElement<StringElement>(WorkOrderTags.PatientName).Value;
            PatientId = GetElement<StringElement>(WorkOrderTags.PatientId).Value;
            SourceName = GetElement<StringElement>(WorkOrderTags.SourceName).Value;
            // The casts assume every list entry holds the element type the value constructor
            // wrote; an entry of another type makes the cast throw InvalidCastException.
            Sources = new List<WorkOrderSource>(GetElement<ListElement>(WorkOrderTags.WorkOrderSources).Value.Select(x => (WorkOrderSource)((IntegerElement)x.Element).Value).ToList());
            States = new List<WorkOrderState>(GetElement<ListElement>(WorkOrderTags.WorkOrderStates).Value.Select(x => (WorkOrderState)((IntegerElement)x.Element).Value).ToList());
            OrganizationIds = new List<string>(GetElement<ListElement>(WorkOrderTags.OrganizationIds).Value.Select(x => ((StringElement)x.Element).Value).ToList());
            TerminalIds = new List<string>(GetElement<ListElement>(WorkOrderTags.TerminalIds).Value.Select(x => ((StringElement)x.Element).Value).ToList());
        }

        /// <summary>
        /// Returns null for any tag other than WorkOrderFilter; otherwise every field and list is
        /// read through the public reading constructor.
        /// </summary>
        public static WorkOrderFilterMessage Convert(Message message)
        {
            if (message.Tag != WorkOrderTags.WorkOrderFilter)
                return null;

            return new WorkOrderFilterMessage(message);
        }
    }
}
