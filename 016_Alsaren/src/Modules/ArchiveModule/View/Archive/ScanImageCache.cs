using System.Collections.Generic;
using System.IO;
using Alsaren.DataManager;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ExamInfoModule;

using System;
namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    /// <summary>
    /// 扫描图像缓存类
    /// 作用一  减少读取 VRD_IMAGE 时的频繁IO访问              
    /// 作用二  为了加速PrintWYSIWYG.xaml的打印，读取剪贴板数据重用了文件
    /// </summary>
    public class ScanImageCache
    {
        private readonly IScanImage _scanImage;

        private readonly IClipboardService _clipboardService;

        private readonly Dictionary<ReferenceAreaEnum, ClipImageSource> _clipImages;

        public bool IsLiveVisualFreezed { get; private set; }
        public ScanImageCache(IScanImage scanImage, IClipboardService clipboardService)
        {
            _scanImage = scanImage;

            _clipboardService = clipboardService;

            _clipImages = new Dictionary<ReferenceAreaEnum, ClipImageSource>();
        }

        public void Update()
        {
            IsLiveVisualFreezed = _scanImage.LiveVisual.Freezed;

            _clipImages.Clear();

            foreach (KeyValuePair<ReferenceAreaEnum, IVisual> visual in _scanImage.CurrentVisuals)
            {
                var replayVisual = visual.Value as IReplayVisual;

                if (replayVisual != null && replayVisual.Tissue != null && !(replayVisual.Tissue is IThreeD))
                {
                    var b3DOut = replayVisual.Tissue.GetParameterValue(RecordParams.S3DOut, false);
#if !DEBUG

                    if (b3DOut)
                    {
                        continue;
                    }
#endif
                    var clipImage = _clipboardService.GetClipImage(visual.Value);

                    if (clipImage != null)
                    {
                        _clipImages[visual.Key] = clipImage;
                    }
                }
            }
        }
        public ClipImageSource GetImage(ReferenceAreaEnum area)
        {
            ClipImageSource clipImage;
            _clipImages.TryGetValue(area, out clipImage);

            //正常流程被处理过后, 从数据库读的VRD会变成是虚拟路径, 无法直接使用, 所以需要另外创建真实路径
            if (clipImage != null && clipImage.ImageType == VrdImageType.Instance.Id && (MultiDisplayFormatEnum)clipImage.MultiDisplayFormat == MultiDisplayFormatEnum.Single)
            {
                var noWYSIWYGPath = clipImage.GetVisualDataFilePath(ReferenceAreaEnum.A, VrdImageType.Instance.FileExtension);
                //若NoWYSIWYG的路径不存在 代表可能在刚截取就打印 
                if (!File.Exists(noWYSIWYGPath))
                {
                    PatientDbContext context = null;
                    try
                    {
                        context = new PatientDbContext(readOnly: false);
                        //截要打印的Image
                        var printClip = (Alsaren.Modules.ExamInfoModule.ClipImage)clipImage;

                        var patient = context.Patients.Find(printClip.Scan.Exam.Patient.Pkey);
                        if (patient != null)
                        {
                            clipImage = context.Images.Find(printClip.ImageId).Clone(context.Scans.Find(printClip.Scan.ScanId).Clone(context.Exams.Find(printClip.Scan.Exam.ExamId).Clone(patient)));
                        }
                        else
                        {
                            clipImage = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("ScamImageCache.GetImage failed, ex:{0}.", ex);
                    }
                    finally
                    {
                        if (context!=null)
                        {
                            context.Dispose();

                        }
                    }
                }
            }

            return clipImage;
        }
    }
}
