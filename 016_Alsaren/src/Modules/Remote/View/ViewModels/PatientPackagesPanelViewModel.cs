/*
 * Turns the remote-diagnosis service's package collections into bindable lists of PatientPackage
 * wrappers. Each view model fetches the service once from ServiceManager and subscribes to
 * CollectionChanged on one of its read-only collections. On any notification it discards its own
 * list and rebuilds it from the sender. PatientPackagesPanelViewModel follows DiagnosisPackages
 * and can ask the service for them, while WorkOrderPackagesViewModel follows
 * WorkOrderDiagnosisPackages. Views only see a read-only wrapper, so only the rebuild changes the
 * contents.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Mode;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.RemoteDiagnosis;
using Alsaren.Modules.RenderModule;
using Alsaren.Services.SystemServices;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.Remote.View.ViewModels
{
    /// <summary>
    /// Display wrapper over one DiagnosisPackageProxy; Id, Name and the item list are read once in
    /// the constructor, so the proxy's values are picked up again only when the list is rebuilt.
    /// </summary>
    public class PatientPackage
    {
        public string Id { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// Held only on this wrapper, and every rebuild creates new wrappers, so a selection resets
        /// to false whenever the source collection changes.
        /// </summary>
        public bool IsSelected { get; set; }
        public List<string> DiagnosisItemList { get; private set; }

        /// <summary>
        /// Items joined with semicolons: ["A", "B"] gives "A;B", and an empty list gives an empty
        /// string; string.Join throws if the list is null.
        /// </summary>
        public string DiagnosistItems { get { return string.Join(";", DiagnosisItemList); } }

        public PatientPackage(DiagnosisPackageProxy diagnosisPackage)
        {
            Id = diagnosisPackage.ID;
            Name = diagnosisPackage.Name;
            DiagnosisItemList = diagnosisPackage.DiagnosisItems;
        }
        
    }

    public class PatientPackagesPanelViewModel
    {
        private ObservableCollection<PatientPackage> _diagnosisPackages;

        public ReadOnlyObservableCollection<PatientPackage> DiagnosisPackages { get; private set; }
        readonly IRemoteDiagnosisService _rdService;

        public PatientPackagesPanelViewModel()
        {
            _diagnosisPackages = new ObservableCollection<PatientPackage>();
            DiagnosisPackages = _diagnosisPackages.AsReadOnly();
            _rdService = ServiceManager.Instance.GetService<IRemoteDiagnosisService>();
            // Without the service the list stays empty and no handler is attached; the cast
            // assumes the collection implements INotifyCollectionChanged.
            if (_rdService != null)
            {
                ((INotifyCollectionChanged)_rdService.DiagnosisPackages).CollectionChanged += OnCollectionChanged;
            }
        }
        
        /// <summary>
        /// Only starts the request; results reach this view model solely through
        /// OnCollectionChanged, and nothing happens when the service was not found.
        /// </summary>
        public void RequestDiagnosisPackage()
        {
            if (_rdService != null)
            {
                _rdService.RequestDiagnosisPackages();
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every change kind, whether add, remove or reset, triggers a full rebuild in the
            // sender's order; if the sender is not a ReadOnlyObservableCollection of
            // DiagnosisPackageProxy, the list is left empty.
            _diagnosisPackages.Clear();
            if (sender is ReadOnlyObservableCollection<DiagnosisPackageProxy>)
            {
                ReadOnlyObservableCollection<DiagnosisPackageProxy> collection = sender as ReadOnlyObservableCollection<DiagnosisPackageProxy>;
                foreach (var item in collection)
                {
                    PatientPackage patientPackage = new PatientPackage(item);
                    _diagnosisPackages.Add(patientPackage);
                }
            }
        }
    }
    
    public class WorkOrderPackagesViewModel
    {
        private ObservableCollection<PatientPackage> _diagnosisPackages;

        public WorkOrderPackagesViewModel()
        {
            _diagnosisPackages = new ObservableCollection<PatientPackage>();
            DiagnosisPackages = _diagnosisPackages.AsReadOnly();
            var rd = ServiceManager.Instance.GetService<IRemoteDiagnosisService>();
            if (rd != null)
            {
                ((INotifyCollectionChanged)rd.WorkOrderDiagnosisPackages).CollectionChanged += OnCollectionChanged;
            }
        }

        public ReadOnlyObservableCollection<PatientPackage> DiagnosisPackages { get; private set; }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _diagnosisPackages.Clear();
            if (sender is ReadOnlyObservableCollection<DiagnosisPackageProxy>)
            {
                ReadOnlyObservableCollection<DiagnosisPackageProxy> collection = sender as ReadOnlyObservableCollection<DiagnosisPackageProxy>;
                foreach (var item in collection)
                {
                    PatientPackage patientPackage = new PatientPackage(item);
                    _diagnosisPackages.Add(patientPackage);
                }
            }
        }
    }
}
