// Written for the build: declared nowhere in the sources. The contrast (CBI) time-intensity analysis of a visual,
// listed among its functions under the name "CBIAnalysisFunction": whether it is offered (Enabled) and whether it runs;
// a change of either raises StateChanged. Its results (AnalysisResults; a change of the list raises
// AnalysisResultsChanged), how its regions are drawn (DrawingStyle) and whether a new rectangle copies the size of the
// last (CopyRectSize) are the analysis page's, which opens (window key "CBIAnalysisView", with the function) when the
// analysis starts. The analysis itself (its regions' curves) belongs to the acquisition engine, which is not here: it
// fills AnalysisResults.
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;

namespace Alsaren.Modules.CBI
{
    public class CBIAnalysisFunction : FunctionBase
    {
        private bool _running;
        private bool _enabled;

        public event EventHandler<CollectionChangedArgs<AnalysisResult>> AnalysisResultsChanged;

        public CBIAnalysisFunction()
        {
            Name = FunctionIds.CBIAnalysisFunction;
            AnalysisResults = new NotificationList<AnalysisResult>(OnAnalysisResultsChanged);
            CopyRectSize = new BoolViewModel("CopyRectSize");
        }

        public NotificationList<AnalysisResult> AnalysisResults { get; private set; }

        public BoolViewModel CopyRectSize { get; private set; }

        public DrawingStyle DrawingStyle { get; set; }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                OnStateChanged();
            }
        }

        public bool Running
        {
            get { return _running; }
            set
            {
                if (_running == value) return;
                _running = value;
                OnStateChanged();
                if (_running)
                {
                    var uiService = ServiceManager.Instance.GetService<IUiService>();
                    uiService.ShowUi(uiService.CreateWindow("CBIAnalysisView", this));
                }
            }
        }

        private void OnAnalysisResultsChanged(object sender, CollectionChangedArgs<AnalysisResult> e)
        {
            var handler = AnalysisResultsChanged;
            if (handler != null) handler(this, e);
        }
    }
}
