/*
 * Declares the manager behind diagnosis term editing. It keeps a set of TermTemplate objects, one
 * selected template and a default template name. Adding, removing and updating terms and templates
 * each have a matching change event. It also holds a summary and a search keyword for the text
 * area, a symbol keyboard driven by SetKeyBoardClick with its TermKeyBoardClick event, and a
 * running selection of term items. IsEditing, CanSave and IsDescription are settable status flags
 * kept beside these operations.
 */
using System;
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Managers.DiagnosisTerm.Args;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface IDiagnosisTermManager : IClientManager
    {
        #region Property

        String DefaultTemplateName { get; set; }

        IEnumerable<TermTemplate> Templates { get; }

        TermTemplate SelectedTemplate { get; set; }

        #endregion

        #region Function

        void AddTemplate(TermTemplate termTemplate);

        void RemoveTemplate(TermTemplate termTemplate);

        event EventHandler<TermTemplateChangedEventArgs> TermTemplatesChanged;

        void SaveChanged();

        void AddTerm(Data.Term.Term term);

        /// <summary>
        /// Takes both the old and the new Term, so an implementation can locate the entry to
        /// replace through the old one.
        /// </summary>
        void UpdateTerm(Data.Term.Term oldTerm, Data.Term.Term newTerm);

        void RemoveTerm(Data.Term.Term term);

        event EventHandler<TermChangedEventArgs> TermChanged;
        //诊断词条内容
        String Summary { get; set; }

        event EventHandler<TermItemChangedEventArgs> TermItemChanged;
        //文本编辑区域的搜索关键字
        String KeyWord { get; set; }

        event EventHandler<TermKeyWordChangedEventArgs> TermKeyWordChanged;
        //获取符号参数集合
        IEnumerable<String> SignValues { get; }

        event EventHandler<TermKeyBoardArgs> TermKeyBoardClick;

        void SetKeyBoardClick(String keyValue);

        bool ExportTemplate(String fileName);

        event EventHandler SelectedTemplateChanged;

        event EventHandler<TermSelectedArgs> SelectTermCompleted;//词条选择完成事件

        void SelectedTemplateChange();

        void Close();

        void InilizationTemplate();
        //结束当前选择项，保存并生成概述
        void FinishSelectedTermItem();

        /// <summary>
        /// The add, remove and clear calls for selected term items build up a selection that
        /// FinishSelectedTermItem then closes.
        /// </summary>
        void AddSelectedTermItem(TermItem termItem);

        void RemoveSelectedTermItem(TermItem termItem);

        void ClearSelectTermItems();

        #endregion

        #region Status

        bool IsEditing { get; set; }

        bool CanSave { get; set; }

        bool IsDescription { get; set; }//是否根据描述

        #endregion
    }
}
