/*
 * A message box contract: the Show calls return a MessageBoxResultExtend or the chosen
 * SelectionItem, ShowActionMessageBox hands the box to an IActionMessageBoxController, and the
 * Close overloads target an open box by result, title or choice index.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Services.MessageService
{
    public interface IMessageBoxService
    {
        /// <summary>
        /// The defaults are the OkCancel button set, localization on and no owner window.
        /// </summary>
        MessageBoxResultExtend ShowMessageBox(string title, string info, MessageBoxButtonEnum buttonType = MessageBoxButtonEnum.OkCancel, bool localization = true, Window ownerWindow = null);
        SelectionItem ShowMultiChoiceMessageBox(string title, string info, ChoicesViewModel<SelectionItem> multiChoice, bool cancelVisible = false);
        void ShowActionMessageBox(IActionMessageBoxController controller);
        bool CloseMessageBox(MessageBoxResultExtend messageBoxResult);
        bool CloseMessageBox(string title);
        bool CloseMultiChoiceMessageBox(int index);
        void DoModalAction(Action action);
        bool IsInModalAction { get; }
        /// <summary>
        /// Unlike ShowMessageBox, this takes arbitrary content with template names and a background
        /// Brush, and it has no localization flag.
        /// </summary>
        MessageBoxResultExtend ShowMessageBoxEx(string title, object content, string contentTemplate, string commandTemplate, Brush background, MessageBoxButtonEnum buttonType = MessageBoxButtonEnum.OkCancel, Window ownerWindow = null);
    }
}
