/*
 * Identifies an exam by its patient profile and exam id, so it can be kept and compared as a value
 * and reloaded through GetExam. Equality takes the profile by reference and the id by string
 * value. Comparing with an IExamInfo reads the same pair from the exam.
 */
using Alsaren.Models.Base.ImageStorage;

namespace Alsaren.Models.Base.Visuals
{
	public struct ExamToken
	{
		public static readonly ExamToken Empty = new ExamToken();
		public ExamToken(IPatientProfile patient, string examId) : this()
		{
			Patient = patient;
			ExamId = examId;
		}
		public IPatientProfile Patient { get; private set; }
		public string ExamId { get; private set; }
		public IExamInfo GetExam()
		{
			if (Patient != null && !string.IsNullOrEmpty(ExamId))
			{
				return Patient.LoadExam(ExamId);
			}
			return null;
		}
		public static ExamToken FromExam(IExamInfo exam)
		{
			if (exam == null)
			{
				return Empty;
			}
			return new ExamToken(exam.Patient?.Profile, exam.ExamId);
		}
		public static bool operator ==(ExamToken left, ExamToken right)
		{
			return ReferenceEquals(left.Patient, right.Patient) && left.ExamId == right.ExamId;
		}
		public static bool operator !=(ExamToken left, ExamToken right)
		{
			return !(left == right);
		}


		public static bool operator ==(ExamToken token, IExamInfo exam)
		{
			if (exam == null)
			{
				// A null exam matches only a token whose profile and id are both null, such as
				// Empty or a default token.
				return token == Empty;
			}
			return ReferenceEquals(token.Patient, exam.Patient?.Profile) && token.ExamId == exam.ExamId;
		}
		public static bool operator !=(ExamToken token, IExamInfo exam)
		{
			return !(token == exam);
		}
	}
}
