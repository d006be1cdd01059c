/*
 * Builds a probe and application view model filled with fixed sample data. Five application
 * categories, each with a short list of named applications, are placed into one
 * DesignTimeProbeSlot. That slot is wrapped in a single DesignTimeProbeSlotViewModel, which
 * becomes both the only entry in ProbeSlots and the selected slot. The constructor needs no
 * services or hardware.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.ProbApplicationModule.View;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Presentation.Shell.ProbApplicationModule.DesignTimer
{
    public class DesignProbAppViewModel : ProbeApplicationViewModel
    {
        public DesignProbAppViewModel()
        {
            // Each category gets a fresh list before items are added, because Applications is
            // assigned here and not assumed to be initialised.
            var bloodApplication = new ApplicationCategoryInfo {Name = "腹部"};
            bloodApplication.Applications = new List<ApplicationInfo>();
            bloodApplication.Applications.Add(new ApplicationInfo {Name = "常规"});
            bloodApplication.Applications.Add(new ApplicationInfo {Name = "特殊"});
            bloodApplication.Applications.Add(new ApplicationInfo {Name = "肾脏"});
            bloodApplication.Applications.Add(new ApplicationInfo {Name = "FAST"});

            var pregnantApplication = new ApplicationCategoryInfo {Name = "产科"};
            pregnantApplication.Applications = new List<ApplicationInfo>();
            pregnantApplication.Applications.Add(new ApplicationInfo {Name = "孕早期"});
            pregnantApplication.Applications.Add(new ApplicationInfo {Name = "孕中期"});
            pregnantApplication.Applications.Add(new ApplicationInfo {Name = "孕晚期"});
            pregnantApplication.Applications.Add(new ApplicationInfo {Name = "胎心"});

            var biologicalApplication = new ApplicationCategoryInfo {Name = "妇科"};
            biologicalApplication.Applications = new List<ApplicationInfo>();
            biologicalApplication.Applications.Add(new ApplicationInfo {Name = "子宫"});
            biologicalApplication.Applications.Add(new ApplicationInfo {Name = "卵巢"});
            biologicalApplication.Applications.Add(new ApplicationInfo {Name = "流产"});

            var urineApplication = new ApplicationCategoryInfo {Name = "泌尿科"};
            urineApplication.Applications = new List<ApplicationInfo>();
            urineApplication.Applications.Add(new ApplicationInfo {Name = "膀胱"});
            urineApplication.Applications.Add(new ApplicationInfo {Name = "前列腺"});

            var printApplication = new ApplicationCategoryInfo {Name = "儿科"};
            printApplication.Applications = new List<ApplicationInfo>();
            printApplication.Applications.Add(new ApplicationInfo {Name = "婴儿头"});
            printApplication.Applications.Add(new ApplicationInfo {Name = "婴儿腹部"});
            printApplication.Applications.Add(new ApplicationInfo {Name = "小儿腹部"});
            printApplication.Applications.Add(new ApplicationInfo {Name = "小儿股部"});

            // The collection holds the one slot view model that is built below.
            var dummySlotItems = new ObservableCollection<ProbeSlotViewModel>();
            // Categories go into the slot's own CategoryInfos list, which DesignTimeProbeSlot
            // creates itself, so the slot exposes them in this order.
            var app = new DesignTimeProbeSlot();
            app.CategoryInfos.Add(bloodApplication);
            app.CategoryInfos.Add(pregnantApplication);
            app.CategoryInfos.Add(biologicalApplication);
            app.CategoryInfos.Add(urineApplication);
            app.CategoryInfos.Add(printApplication);

            var bloodList = new List<ApplicationInfo>();
            bloodList.AddRange(bloodApplication.Applications);
            bloodList.AddRange(pregnantApplication.Applications);
            bloodList.AddRange(biologicalApplication.Applications);
            bloodList.AddRange(urineApplication.Applications);
            bloodList.AddRange(printApplication.Applications);

            // The base view model is built over the fake slot, with no state-change callback.
            var slot = new DesignTimeProbeSlotViewModel(app);
            // The description is a fixed display string.
            slot.Description = "G2-5C";

            dummySlotItems.Add(slot);
            // ProbeSlots receives the collection through the AsReadOnly extension, after the slot
            // has been added.
            ProbeSlots = dummySlotItems.AsReadOnly();
            // The sole slot is selected so that a bound view has a current slot to show.
            SelectedSlot = slot;
        }
    }
}
