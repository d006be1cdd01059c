/*
 * Holds one row of terminal tiles, turning the TerminalInfo items of a model sequence into
 * TerminalViewModel entries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels
{
    public class TerminalsLineViewModel : ViewModel, ILineViewModel
    {
        #region Public Prorperties

        public int ColumnNums { get; set; }

        public ObservableCollection<TerminalViewModel> Terminals { get; private set; }
        #endregion

        #region Public Methods

        /// <summary>
        ///     init view model with terminal info
        /// </summary>
        public void Initialize(IEnumerable<IClientModel> models)
        {
            // Terminals stays null until the first Initialize call; later calls append to the same
            // collection rather than replacing it.
            if (Terminals == null)
            {
                Terminals = new ObservableCollection<TerminalViewModel>();
            }

            foreach (var tmpModel in models)
            {
                // Models that are not TerminalInfo are skipped, so a row can hold fewer tiles than
                // the models passed in.
                if (tmpModel is TerminalInfo model)
                {
                    var terminalViewModel = new TerminalViewModel(model, false);

                    Terminals.Add(terminalViewModel);
                }
            }
        }

        #endregion
    }
}
