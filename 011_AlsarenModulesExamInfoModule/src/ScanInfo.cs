/*
 * Records one scan of an exam: its application settings, probe, id and date, plus the clip images
 * taken in it and their total byte size. Every constructor and the Exam setter register the scan
 * with its exam through AddScan. Changes to ImageSize or to the image list push updated indexed
 * properties to the exam, and to the patient as well on deletion. ApplicationInfoXml serialises
 * the application settings on demand and caches the text until ApplicationInfo is replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Modules.ExamInfoModule
{
	public class ScanInfo : NotificationObject, IScanInfo
	{
		#region Fields

		private ApplicationInfo _applicationInfo;

		private ExamInfo _exam;

		private readonly ObservableCollection<ClipImage> _images;

		/// <summary>
		/// Highest clip image number handed out so far, kept so that numbers keep rising even after
		/// images are removed.
		/// </summary>
		private int _clipImageMaxInstanceNumber = 0;

		private long _imageSize;

		#endregion

		#region Properties

		public ApplicationInfo ApplicationInfo
		{
			get
			{
				return _applicationInfo;
			}
			set
			{
				if (_applicationInfo != value)
				{
					// Clearing the cached XML makes the next ApplicationInfoXml read serialise the
					// new settings.
					_applicationXml = string.Empty;
					_applicationInfo = value;
					Logger.WriteLineVerbose("ScanInfo: ApplicationInfo(category:{0}, application:{1})", value.CategoryName, value.Name);
				}
			}
		}

		private string _applicationXml;

		public string ApplicationInfoXml
		{
			get
			{
				// Serialises into a memory stream, rewinds it and reads it back as text; the
				// result is cached until ApplicationInfo is reassigned.
				if (string.IsNullOrEmpty(_applicationXml) && _applicationInfo != null)
				{
					using (var reader = new StreamReader(new MemoryStream()))
					{
						_applicationInfo.ToXmlText(reader.BaseStream);
						reader.BaseStream.Seek(0, SeekOrigin.Begin);
						_applicationXml = reader.ReadToEnd();
					}
				}
				return _applicationXml;
			}
			// Starts from ApplicationInfo.Unknown and reloads it from the UTF-16 bytes of the
			// text. An empty value leaves Unknown, and a parse failure is logged and not rethrown.
			set
			{
				_applicationInfo = ApplicationInfo.Unknown;
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
						using (var stream = new MemoryStream(Encoding.Unicode.GetBytes(value)))
						{
							_applicationInfo.ReloadFrom(stream);
						}
					}
					catch (Exception e)
					{
						Logger.WriteLineError("Exception when deserializing property ApplicationInfoXml from data base.{0} ", e);
					}
				}
			}
		}

		/// <summary>
		/// Read-only view over _images, created once in the private constructor.
		/// </summary>
		public ReadOnlyObservableCollection<ClipImage> ClipboardImages { get; private set; }

		public virtual ExamInfo Exam
		{
			get
			{
				return _exam;
			}
			set
			{
				if (_exam != value)
				{
					_exam = value;
					if (_exam != null)
					{
						_exam.AddScan(this);
					}
				}
			}
		}

		IExamInfo IScanInfo.Exam
		{
			get
			{
				return Exam;
			}
		}

		public ICollection<ClipImage> ImageEntities
		{
			get
			{
				return _images;
			}
		}

		public long ImageSize
		{
			get
			{
				return _imageSize;
			}
			set
			{
				if (_imageSize != value)
				{
					_imageSize = value;
					if (_exam != null)
					{
						_exam.UpdateIndexedProperties();
					}
					RaisePropertyChanged(() => ImageSize);
				}
			}
		}

		public string ProbeName { get; set; }

		public DateTime ScanDate { get; set; }

		public string ScanId { get; set; }

		[Obsolete("No not use this.Only for compatible with worksheet created before revison 1.4.4")]
		public byte[] WorkSheetXml
		{
			get
			{
				return _workSheetBytes;
			}
			set
			{
				_workSheetBytes = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Used by the other constructors and by Clone; on its own it registers nothing with an
		/// exam.
		/// </summary>
		private ScanInfo()
		{
			_applicationXml = string.Empty;
			_images = new ObservableCollection<ClipImage>();
			ClipboardImages = _images.AsReadOnly();
		}

		internal ScanInfo(ExamInfo exam)
			: this()
		{
			Validator.CheckArgumentNotNull(exam, "exam");
			var runningExamService = ServiceManager.Instance.GetService<IRunningExam>();
			// Requires a registered IRunningExam service to produce the id, and takes the date in
			// UTC.
			ScanId = runningExamService.GenerateUid();
			ScanDate = DateTime.UtcNow; 
			_exam = exam;
			exam.AddScan(this);
		}

		public ScanInfo(ExamInfo exam, string scanId, DateTime scanDate)
			: this()
		{
			Validator.CheckArgumentNotNull(exam, "exam");
			ScanId = scanId;
			ScanDate = scanDate;
			_exam = exam;
			exam.AddScan(this);
		}

		/// <summary>
		/// The clone gets the same ids, settings and size but no clip images. It registers with the
		/// given exam only through the final Exam assignment.
		/// </summary>
		public ScanInfo Clone(ExamInfo exam)
		{
			var clone = new ScanInfo
			{
				ApplicationInfo = ApplicationInfo,
				ImageSize = ImageSize,
				ProbeName = ProbeName,
				ScanId = ScanId,
				ScanDate = ScanDate,
				WorkSheetXml = WorkSheetXml
			};
			clone.Exam = exam;
			return clone;
		}

		internal void AddClipImage(ClipImage image)
		{
			// Images are compared by ImageId, so a second image with an existing id is ignored.
			// The total is recomputed only when the new image reports a non-zero size; for
			// example, an existing 100 plus a new 250 gives 350.
			if (!_images.Contains(image, new PropertyDeterminedEqualityComparer<ClipImage, string>(clipImage => clipImage.ImageId)))
			{
				_images.Add(image);
				if (image.ImageSize != 0)
				{ // this maybe a new clip image, not retrieved from db,
					// so its image size may not init
					ImageSize = ClipboardImages.Aggregate(0L,
															(long sum, ClipImage next) => sum + next.ImageSize);
				}
			}
		}

		/// <summary>
		/// Removes the first image with the same ImageId, recomputes the total, and refreshes the
		/// exam's and the patient's indexed properties; an unknown id changes nothing.
		/// </summary>
		public void DeleteClipImage(ClipImage image)
		{
			for (int i = 0; i < _images.Count; i++)
			{
				if (_images[i].ImageId == image.ImageId)
				{
					_images.RemoveAt(i);
					ImageSize = ClipboardImages.Aggregate(0L, (long sum, ClipImage next) => sum + next.ImageSize);
					Exam.UpdateIndexedProperties();
					Exam.Patient.UpdateIndexedProperties();
					break;
				}
			}
		}

		/// <summary>
		/// Example: with the counter at 0 and image indexes 3 and 7, the call returns 8. A second
		/// call with no new images returns 9, because the stored counter now exceeds every index.
		/// </summary>
		public int GetClipImageInstanceNumber()
		{
			var max = (long)_clipImageMaxInstanceNumber;
			foreach (var ci in ClipboardImages)
			{
				max = Math.Max(max, ci.Index);
			}
			_clipImageMaxInstanceNumber = (int)max + 1;
			return _clipImageMaxInstanceNumber;
		}

		/// <summary>
		/// One-based position of this scan in its exam's list, or 1 when there is no exam or the
		/// scan is not listed.
		/// </summary>
		int IScanInfo.ScanNumber
		{
			get
			{
				if (Exam != null)
				{
					var scanIndex = Exam.ScanInfos.IndexOf(this);
					if (scanIndex >= 0)
					{
						return scanIndex + 1;
					}
				}
				return 1;
			}
		}

		private byte[] _workSheetBytes;
		#endregion
	}
}
