/*
 * Static helpers for WPF and file work: extension methods over collections and the visual tree,
 * file deletion that logs instead of throwing, unique file naming, input trimming, message-box
 * result mapping, and a cached lookup of the patient database file path. The visual-tree helpers
 * walk upward through VisualTreeHelper.GetParent or downward depth-first through children, and
 * none of them match the starting object itself. The path lookup keeps its result in a static
 * field once a non-empty value is found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using System.Diagnostics.CodeAnalysis;
using Alsaren.Infrastructure.Models;
using System.Configuration;
using System.Data.SqlClient;
using Alsaren.Infrastructure.Interfaces;

namespace Alsaren.Infrastructure.Utilities
{
    public static class Utility
    {
        #region Fields

        /// <summary>
        /// Cache for GetPatientDbFilePath; it stays empty until a connection string with an attach
        /// file name is found, so the lookup repeats on each call until then.
        /// </summary>
        private static string _dbFilePath = string.Empty;

        public const string SnapshotFileExtension=".png";

        #endregion

        #region Methods

        /// <summary>
        /// Convert observable collection to readonly observable collection
        /// </summary>
        /// <typeparam name="T">type of collection</typeparam>
        /// <param name="collection">observable collection</param>
        /// <returns>
        /// readonly  observable collection of original readonly observable collection 
        /// </returns>
        public static ReadOnlyObservableCollection<T> AsReadOnly<T>(this ObservableCollection<T> collection)
        {
            // Wraps rather than copies, so later changes to the source collection show through the
            // read-only view.
            return new ReadOnlyObservableCollection<T>(collection);
        }

        public static void DeleteFileWithExceptionLog(string filePath)
        {
            try
            {
                // Missing files are skipped, and any exception, such as access denied, is logged
                // and swallowed instead of reaching the caller.
                if (File.Exists(filePath))
                {
                    // Resets attributes first so a read-only file can still be deleted.
                    File.SetAttributes(filePath, FileAttributes.Normal);

                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("{0}", ex);
            }
        }

        /// <summary>
        /// Finds a Parent of a given item on the visual tree.
        /// </summary>
        /// <typeparam name="T">The type of the queried item.</typeparam>
        /// <param name="obj">A direct parent of the queried item.</param>
        /// <returns>The first parent item that matches the submitted type parameter.
        /// If not matching item can be found, a null reference is being returned.
        /// </returns>
        public static T GetParentObject<T>(this DependencyObject obj)
            where T : FrameworkElement
        {
            // Starts at the parent, so obj itself is not returned even when it is a T.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);

            while (parent != null)
            {
                if (parent is T)
                {
                    return (T)parent;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            return null;
        }

        public static IWindow GetParentWindow(DependencyObject obj)
        {
            // Same upward walk as GetParentObject, but matches on the IWindow interface instead of
            // a FrameworkElement type.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);

            while (parent != null)
            {
                IWindow window = parent as IWindow;

                if (window != null)
                    return window;

                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        public static List<T> GetDescendants<T>(DependencyObject target)
            where T : DependencyObject
        {
            List<T> descendants = new List<T>();
            // Depth-first and pre-order: each match is added before its own children are searched,
            // so ancestors come before their descendants in the list.
            GetDescendants<T>(target, descendants);

            return descendants;
        }

        private static void GetDescendants<T>(DependencyObject target, List<T> descendants)
            where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(target);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(target, i);
                    T item = child as T;
                    if (item != null)
                    {
                        descendants.Add(item);
                    }

                    // Recurses into every child, matched or not, so matches nested under
                    // non-matching elements are still found.
                    GetDescendants<T>(child, descendants);
                }
            }
        }

        public static MessageBoxResultExtend ConvertToMessageBoxResult(MessageBoxResult msgResult)
        {
            // Starts at None so any MessageBoxResult without a case also maps to None.
            MessageBoxResultExtend msgResultExtend = MessageBoxResultExtend.None;

            switch (msgResult)
            {
                case MessageBoxResult.OK:
                    msgResultExtend = MessageBoxResultExtend.OK;
                    break;

                case MessageBoxResult.Cancel:
                    msgResultExtend = MessageBoxResultExtend.Cancel;
                    break;

                case MessageBoxResult.Yes:
                    msgResultExtend = MessageBoxResultExtend.Yes;
                    break;

                case MessageBoxResult.No:
                    msgResultExtend = MessageBoxResultExtend.No;
                    break;

                case MessageBoxResult.None:
                    msgResultExtend = MessageBoxResultExtend.None;
                    break;
            }

            return msgResultExtend;
        }

        public static string GenerateUniqueFilePath(string directory, string initialName,string suffixPattern="({0})")
        {
            Validator.CheckArgumentStringNotNullOrEmpty(directory, "directory");
            Validator.CheckArgumentStringNotNullOrEmpty(initialName, "initialName");
            Validator.CheckArgumentStringNotNullOrEmpty(suffixPattern, "suffixPattern");

            // Creates a missing directory so the returned path can be written to directly.
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            string excludeExtentionName = Path.GetFileNameWithoutExtension(initialName);
            string extentionName = Path.GetExtension(initialName);
            string filePath = Path.Combine(directory, initialName);

            // Tries the plain name first, then appends suffixes from 0 upward; e.g. if report.png
            // and report(0).png both exist, the result ends in report(1).png.
            int suffix = 0;
            while (File.Exists(filePath))
            {
                string newname = String.Format(excludeExtentionName + suffixPattern, suffix++) + extentionName;
                filePath = Path.Combine(directory, newname);
            }

            return filePath;
        }

        public static TParentItem FindVisualParent<TParentItem>(DependencyObject obj, string name)
            where TParentItem : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(obj);

            if (parent != null)
            {
                // Matches only when the parent is a TParentItem and its Name equals name;
                // otherwise the search moves one level up, and reaching the root returns null.
                if ((parent is TParentItem) && ((parent as FrameworkElement).Name == name))
                {
                    return (TParentItem)parent;
                }
                else
                {
                    TParentItem foundParent = FindVisualParent<TParentItem>(parent, name);

                    if (foundParent != null)
                    {
                        return foundParent;
                    }
                }
            }

            return null;
        }

        public static string TrimInput(string input)
        {
            // Empty or whitespace-only input becomes null and null stays null; other text comes
            // back trimmed, e.g. " ab " gives "ab".
            if (input != null)
            {
                input = input.Trim();
                if (input.Length == 0)
                {
                    return null;
                }
            }

            return input;
        }

        /// <summary>
        /// 獲取病患病歷記錄檔案位置
        /// </summary>
        /// <returns>返回病患病歷記錄檔案全路徑</returns>
        public static string GetPatientDbFilePath()
        {
            if(string.IsNullOrEmpty(_dbFilePath))
            {
                // Reads the PatientDbContext connection string from the application config and
                // takes its AttachDBFilename; if that setting is absent the cache stays empty and
                // an empty string is returned.
                string conStr = ConfigurationManager.ConnectionStrings["PatientDbContext"].ConnectionString;
                SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder(conStr);
                if (!string.IsNullOrEmpty(sqlBuilder.AttachDBFilename))
                {
                    _dbFilePath = sqlBuilder.AttachDBFilename;
                }
            }
            return _dbFilePath;
        }

        #endregion
    }
}
