// Stand-in for the vCloud SDK's entities (Alsaren.vCloud.SDK.Lorvizo.Entities): the patient record
// sent with a terminal data file, the work-order patient and the work-order filter.
using System;
using System.Collections.Generic;
using Alsaren.vCloud.Common.EntityInterfaces;

namespace Alsaren.vCloud.SDK.Lorvizo.Entities
{
    /// <summary>
    /// Plain property holders, with nullable values for details that may be unset: a patient record
    /// with optional obstetric, urology and gynecology parts, a patient implementing IPatient, and
    /// a work-order filter holding a date range, patient fields and added states and sources.
    /// </summary>
    public class PatientInfo
    {
        public string Id { get; set; }
        public string PatientId { get; set; }
        public string Description { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime? Birthday { get; set; }
        public bool? IsMale { get; set; }
        public double? Weight { get; set; }
        public double? Height { get; set; }
        public PatientOBInfo PatientObInfo { get; set; }
        public PatientURInfo PatientUrInfo { get; set; }
        public PatientGYNInfo PatientGynInfo { get; set; }
    }

    public class PatientOBInfo
    {
        public DateTime? BBT { get; set; }
        public DateTime? EstimateDueDate { get; set; }
        public int? FetusNumber { get; set; }
        public int? GestationalAge { get; set; }
        public int GestationalAgeOrigin { get; set; }
        public int? AB { get; set; }
        public string Ectopic { get; set; }
        public int? Gravida { get; set; }
        public DateTime? LMP { get; set; }
        public int? Para { get; set; }
    }

    public class PatientURInfo
    {
        public double? PPSACoefficient { get; set; }
        public double? PSA { get; set; }
    }

    public class PatientGYNInfo
    {
        public int? AB { get; set; }
        public string Ectopic { get; set; }
        public int? Gravida { get; set; }
        public DateTime? LMP { get; set; }
        public int? Para { get; set; }
    }

    public class Patient : IPatient
    {
        public string IdentityCardId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime? Birthday { get; set; }
        public GenderType GenderType { get; set; }
    }

    public class WorkOrderFilter
    {
        private readonly List<WorkOrderState> _states = new List<WorkOrderState>();
        private readonly List<WorkOrderSource> _sources = new List<WorkOrderSource>();

        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public string PatientIdentityCardId { get; set; }
        public string PatientName { get; set; }

        public void AddWorkOrderState(WorkOrderState state)
        {
            _states.Add(state);
        }

        public void AddWorkOrderSource(WorkOrderSource source)
        {
            _sources.Add(source);
        }
    }
}
