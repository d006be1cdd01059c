/*
 * Finds the user-manual XPS file for the configured language and product, shows it in the
 * manualViewer DocumentViewer and builds a catalogue tree from the document's outline. When the
 * window loads, ParseUserMaualPath chooses the file. BuildLinkList maps each link-target name to
 * its page index so in-document hyperlinks can jump. CreateCatalogStructure reads the outline into
 * parallel arrays, which FillTree turns into nested tree items and CatalogSelectedItemChanged uses
 * to go to a page. The open document is kept so that it can be closed on reload or unload.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Xps.Packaging;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.SystemSettingModule;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Services.SystemServices;

namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// Interaction logic for UserManual.xaml
    /// </summary>
    // UserManual is in XPS format, the reader view the document with DocumentViewer ('manualViewer')

    public partial class UserManualWindow : UiServiceAwareWindow
    {
        /// <summary>
        /// Compared with FileInfo.Extension using ordinal, case-sensitive equality, so only an
        /// exactly lowercase ".xps" file is loaded.
        /// </summary>
        private const string Extension = ".xps";
        private const string DefaultLanguage = "English";
        /// <summary>
        /// Used when the PathManager UserManuals setting is missing or empty.
        /// </summary>
        private const string UserManualsFolder = @"c:\AlsarenApp\etc\UserManuals";
        /// <summary>
        /// Maps each link-target name to the zero-based index of its page in the first fixed
        /// document. It is rebuilt on every load.
        /// </summary>
        private volatile Hashtable _index;
        /// <summary>
        /// Absolute URI of the loaded package. Hyperlink targets are treated as internal only when
        /// their package URI equals it.
        /// </summary>
        private volatile string _documentUri;
        private XpsDocument _xpsDoc;
        /// <summary>
        /// Numeric OutlineLevel of each outline entry in document order. The next three arrays run
        /// parallel to it, index for index.
        /// </summary>
        private int[] _array;
        /// <summary>
        /// Per-entry path key whose length is the entry's depth and whose characters count
        /// siblings. The keys are built in CreateCatalogStructure and matched by FillTree and
        /// CatalogSelectedItemChanged.
        /// </summary>
        private  string[] _arrayOutlineLevel;
        private  string[] _arrayDescription;
        /// <summary>
        /// Raw OutlineTarget text. CatalogSelectedItemChanged parses a page number out of it.
        /// </summary>
        private  string[] _arrayPages;

        /// <summary>
        /// Covers the main window's current size and position. With no main window, it opens
        /// maximised instead.
        /// </summary>
        public UserManualWindow()
        {
            InitializeComponent();

            // Set up method to handle hyperlink clicks in the XPS document.
            manualViewer.AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(DocumentViewerRequestNavigate));

            var mainWindow = Application.Current.MainWindow;
            if (mainWindow != null)
            {
                this.Width = mainWindow.ActualWidth;
                this.Height = mainWindow.ActualHeight;
                this.Left = mainWindow.Left;
                this.Top = mainWindow.Top;
            }
            else
            {
                this.WindowState = WindowState.Maximized; 
            }
        }
        
        #region Event methods

        // Delegate method that responds when a hyperlink is activated.
        private void DocumentViewerRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                string url = e.Uri.AbsoluteUri;
                string baseUri = string.Empty;
				
				//If target uri is in another xps document, it will be 'pack://'.
                if (url.ToLower().StartsWith(@"pack://"))
                {
					//Get the actual absolute uri.
                    baseUri = PackUriHelper.GetPackageUri(e.Uri).AbsoluteUri;
                }

				//If target uri is in this xps document and the document uri is valid.
                if (_documentUri.Equals(baseUri) && _documentUri != "" && baseUri != "")
                {
                    string uri = e.Uri.Fragment.Replace("#", "");
					//There is a uri in this xps document.
                    if (_index.Contains(uri))
                    {
                        BringIntoViewByUri(uri, (int)_index[uri]);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("UserManual: RequestNavigate Exception:{0}", ex.Message);
            }
            finally
            {
                e.Handled = true;
            }
        }

        //RequestNavigateEventHandler delegate method that responds when there is the uri of the target "FixedPage". 
        private void BringIntoViewByUri(string urlToSearch, int pageIndex)
        {
            DocumentPaginator paginator = manualViewer.Document.DocumentPaginator;
            FixedPage page = paginator.GetPage(pageIndex).Visual as FixedPage;
            if (page != null)
            {
                Canvas canvas = page.Children[0] as Canvas;
                if (canvas != null)
                {
                    //Search from all child visuals in targeted canvas.
                    object UCelement = canvas.FindName(urlToSearch);
                    //Make the targeted visual is visible.
                    if (UCelement != null)
                        ((FrameworkElement)UCelement).BringIntoView(); 
                }
            }
        }

        // Load the user manual and its catalog whenever the window loads.
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {            
            // Replaced before the try block, so a failed load leaves an empty index and
            // in-document links simply do nothing.
            _index = new Hashtable();

            try
            {
                FileInfo file = new FileInfo(ParseUserMaualPath());
                // If the path is empty, missing or lacks the exact extension, nothing is loaded
                // and the viewer keeps whatever it showed before.
                if (file.Exists && string.Equals(file.Extension, UserManualWindow.Extension))
                {
                    XpsDocument xpsDoc = new XpsDocument(file.FullName, FileAccess.Read, CompressionOption.SuperFast);

                    // Bind the documentviewer to the XPS document.                  
                    IDocumentPaginatorSource idpSource = xpsDoc.GetFixedDocumentSequence();
                    // Make a list of the link URIs to the make the links active
                    BuildLinkList((FixedDocumentSequence)idpSource);
                    // Both the link list and the catalogue are built before the viewer gets the
                    // document. Each catches and logs its own failures, so a bad outline does not
                    // stop the manual from showing.
                    CreateCatalogStructure(xpsDoc);
                    manualViewer.Document = idpSource;
                    manualViewer.AllowDrop = true;

                    // The previous document is closed only after the new one has been opened and
                    // bound, so the viewer never points at a closed package.
                    _documentUri = xpsDoc.Uri.AbsoluteUri;
                    if (_xpsDoc != null)
                    {
                        _xpsDoc.Close();
                    }
                    _xpsDoc = xpsDoc;
                }
            }
            catch (Exception ex)
            {                 
                Logger.WriteLineError("UserManual not found!ex:{0}", ex.Message);
            }

            // Runs whether or not the manual loaded.
            Hide();
            Show();
        }

        // Loop the 'FixedDocument' and the 'PageContent' in the 'FixedDocumentSequence' to 
        // make a list of targeted XAML link 'Uri'. 
        private void BuildLinkList(FixedDocumentSequence fixDocSeq)
        {
            try
            {
                FixedDocument fixDoc = fixDocSeq.References[0].GetDocument(false);
                PageContentCollection pageContentColln = fixDoc.Pages;
                for (int i = 0; i < pageContentColln.Count; i++)
                {
                   PageContent pageContent = pageContentColln[i];
                   // Add uri links to a hashtable that contains the url and the "FixedPage" index of the targeted link visual.
                   for (int j = 0; j < pageContent.LinkTargets.Count; j++)
                   {
                       LinkTarget linkTarget = pageContent.LinkTargets[j];                    
                       _index[linkTarget.Name] = i;
                   }
               }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("UserManual: BuildLinkList Exception: {0}", e.Message);
            }
        }

        // Build a structure of tree items that describe each catalag item in the document.
        private void CreateCatalogStructure(XpsDocument document)
        {
            try
            {
                var docSeq = document.FixedDocumentSequenceReader;
                if (docSeq == null) return;

                var docReader = docSeq.FixedDocuments[0];

                var docStructure = docReader.DocumentStructure;
                var docStructureStream = docStructure.GetStream();

                var structure = new XmlDocument();
                structure.Load(docStructureStream);

                var rootNode = structure.ChildNodes.Item(0);
                if (rootNode != null)
                {
                    //Localization                    
                    var nodes = rootNode.FirstChild.FirstChild.ChildNodes;
                    if (nodes.Count <= 0)
                    {
                        tvTree.Items.Add(new TreeViewItem { Header = TranslateHelper.Translate("NoCatalogue", true) });
                        return;
                    }

                    _array = new int[nodes.Count];
                    _arrayOutlineLevel = new string[nodes.Count];
                    _arrayDescription = new string[nodes.Count];
                    _arrayPages = new string[nodes.Count];

                    for (int i = 0; i < nodes.Count; i++)
                    {
                        var attributes = nodes[i].Attributes;
                        // Nodes without attributes, such as text or comment nodes, leave 0 and
                        // null in their slots.
                        if (attributes != null)
                        {
                            _array[i] = Convert.ToInt32(attributes["OutlineLevel"].Value);
                            _arrayOutlineLevel[i] = attributes["OutlineLevel"].Value;
                            _arrayDescription[i] = attributes["Description"].Value;
                            _arrayPages[i] = attributes["OutlineTarget"].Value;
                        }
                    }
                }

                // Turns numeric levels into path keys. Levels 1, 2, 2, 1, 2 become "*", "**",
                // "*+", "+", "+*": one level deeper appends '*', a sibling increments the last
                // character, and a shallower entry cuts the key back to its level and increments
                // that character. A step more than one level deeper leaves the raw OutlineLevel
                // text as the key.
                for (var i = 0; i < _array.Length - 1; i++)
                {
                    _arrayOutlineLevel[0] = @"*";
                    //Deeper Level
                    if (_array[i + 1] - _array[i] == 1)
                    {
                        _arrayOutlineLevel[i + 1] = _arrayOutlineLevel[i] + @"*";
                    }
                    //Same Level
                    if (_array[i + 1] == _array[i])
                    {
                        // Same level: the last character is bumped by one, so '*' becomes '+'.
                        var num = Convert.ToChar(_arrayOutlineLevel[i].Substring(_arrayOutlineLevel[i].Length - 1, 1));
                        _arrayOutlineLevel[i + 1] = _arrayOutlineLevel[i].Substring(0, _arrayOutlineLevel[i].Length - 1) + ((char)(num + 1)).ToString();
                    }
                    //Near Level
                    if (_array[i + 1] < _array[i])
                    {
                        // Shallower: the first intnum-1 characters are kept, and the character at
                        // position intnum-1 is incremented. For example, "*+" going back to level
                        // 1 yields "+".
                        var intnum = _array[i + 1];
                        var num = Convert.ToChar(_arrayOutlineLevel[i].Substring(0, intnum).Substring(intnum - 1, 1));
                        _arrayOutlineLevel[i + 1] = _arrayOutlineLevel[i].Substring(0, intnum - 1) + ((char)(num + 1)).ToString();
                    }
                }
                // Invisible root container styled as the catalogue root. Each level-1 entry
                // becomes one of its direct children.
                TreeViewItem rootTvit = new TreeViewItem();

                rootTvit.Style = TryFindResource("Catalogue.ItemsTreeView.RootItem.Style") as Style;

                //The root node does not show on the UI
                var temp = false;
                // The flag is set and cleared for each entry, so in effect each entry at level 1
                // becomes a top-level item, and FillTree adds its descendants by key.
                for (int i = 0; i < _array.Length; i++)
                {
                    if (_array[i] == 1)
                    {
                        temp = true;
                    }
                    if (temp == true)
                    {
                        TreeViewItem childTvit = new TreeViewItem();
                        childTvit.Header = _arrayDescription[i];
                        childTvit.Tag = _arrayOutlineLevel[i];
                        childTvit.Style = tvTree.ItemContainerStyle;
                        rootTvit.Items.Add(childTvit);
                        rootTvit.IsExpanded = true;

                        FillTree(childTvit, _arrayOutlineLevel, _arrayDescription);
                        temp = false;
                    }
                }

                // Clearing first means a reload replaces the tree instead of appending a second
                // copy.
                tvTree.Items.Clear();
                tvTree.Items.Add(rootTvit);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("UserManual: CreateCatalogStructure Exception: {0}", ex.Message);
            }
        }

        //filling tree
        private void FillTree(TreeViewItem parentItem, string[] outlineLevels, string[] descriptions)
        {
            var str = parentItem.Tag as string;
            if (str == null) return;
            for (var i = 0; i < outlineLevels.Length; i++)
            {
                if (outlineLevels[i].IndexOf(str, System.StringComparison.Ordinal) == 0 &&
                    outlineLevels[i].Length == str.Length + 1 &&
                    outlineLevels[i].ElementAt(0).Equals(str.ElementAt(0)))
                {
                    var childTvit = new TreeViewItem();
                    childTvit.Header = descriptions[i];
                    childTvit.Tag = outlineLevels[i];
                    childTvit.Style = tvTree.ItemContainerStyle;
                    parentItem.Items.Add(childTvit);
                    parentItem.IsExpanded = false;
                    FillTree(childTvit, outlineLevels, descriptions);
                }
            }
        }

        /// <summary>
        /// Finds the last entry whose key equals the selected item's Tag. If no key matches, num
        /// stays 0 and the first entry's target is used.
        /// </summary>
        private void CatalogSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            int num = 0;
            var item = tvTree.SelectedItem as TreeViewItem;
            if (item == null || item.Tag == null) return;
            string str = item.Tag.ToString();

            for (int i = 0; i < _arrayOutlineLevel.Length; i++)
            {
                if (_arrayOutlineLevel[i].Equals(str))
                    num = i;
            }

            // The text between the first and second '_' must parse as an integer, or Int32.Parse
            // throws. For example, a target "x_12_y" goes to page 12.
            string[] separator = _arrayPages[num].Split('_');
            manualViewer.GoToPage(Int32.Parse(separator[1]));
        }

        /// <summary>
        /// The language comes from the "Language" parameter and defaults to English. The folder
        /// comes from PathManager and falls back to the built-in default. A
        /// Product-GeneralSpecification UserManual value of exactly two parts, "C\N", yields
        /// &lt;folder&gt;\&lt;language&gt;\N.xps. If that file is missing and C differs from the
        /// language, it yields &lt;folder&gt;\C\N.xps instead, and the path is returned even if
        /// that file is also missing. Otherwise the AlsarenProduct name is looked up in the
        /// language folder, then by wildcard, and then in the English folder. If neither setting is
        /// present, an empty string is returned.
        /// </summary>
        private string ParseUserMaualPath()
        {
            string fullPath = string.Empty;
            ISystemSettingManager systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            string prefferdLanguage = DefaultLanguage;
            if (systemSettingManager != null)
            {
                var setting = systemSettingManager.Parameters.TryGetItem("Language") as
                Alsaren.Models.Base.Parameters.StringParameter;
                if (setting != null)
                {
                    prefferdLanguage = setting.Value;
                }
            }

            string UserManualFolder = ResourceManager.GetValue("PathManager", "UserManuals", UserManualsFolder);
            if (string.IsNullOrEmpty(UserManualFolder))
            {
                UserManualFolder = UserManualsFolder;
            }

            // Parse UserManual file path.
            var strProduct = ResourceManager.GetValue<string>("Product-GeneralSpecification", "UserManual", "");
            if (!string.IsNullOrEmpty(strProduct))
            {
                var products = strProduct.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                if (products.Length == 2)
                {
                    string productCategory = products[0];
                    strProduct = products[1];

                    fullPath = Path.Combine(UserManualFolder, prefferdLanguage, string.Format("{0}{1}", strProduct, Extension));
                    if (!File.Exists(fullPath) && !string.Equals(prefferdLanguage, productCategory))
                    {
                        fullPath = Path.Combine(UserManualFolder, productCategory, string.Format("{0}{1}", strProduct, Extension));
                    }

                    return fullPath;
                }
            }

            strProduct = ResourceManager.AppSettings("Product", "AlsarenProduct", "");
            if (!string.IsNullOrEmpty(strProduct))
            {
                fullPath = Path.Combine(UserManualFolder, prefferdLanguage, string.Format("{0}{1}", strProduct, Extension));

                //The manual (xps file name) was also added {ProName} as its suffix, which will not match the previous code. So associate them by *{manual}*.xps
                if (!File.Exists(fullPath))
                {
                    fullPath = SearchFile(Path.Combine(UserManualFolder, prefferdLanguage), strProduct);

                    if (!File.Exists(fullPath) && !string.Equals(prefferdLanguage, DefaultLanguage))
                    {
                        fullPath = Path.Combine(UserManualFolder, DefaultLanguage, string.Format("{0}{1}", strProduct, Extension));
                        if (!File.Exists(fullPath))
                        {
                            fullPath = SearchFile(Path.Combine(UserManualFolder, DefaultLanguage), strProduct);
                        }
                    }
                }
            }

            return fullPath;
        }

        /// <summary>
        /// Matches *manual*.xps in the top folder only. Only a single match is returned. Zero or
        /// several matches, or an exception such as a missing folder, return an empty string and
        /// write a log entry.
        /// </summary>
        private string SearchFile(string folder, string manual)
        {
            string fullPath = string.Empty;
            try
            {
                string[] files = Directory.GetFiles(folder, string.Format("*{0}*.xps", manual), SearchOption.TopDirectoryOnly);
                if (files.Length == 1)
                {
                    fullPath = files[0];
                }
                else if(files.Length == 0)
                {
                    Logger.WriteLineWarning("Not found manual:{0} in folder:{1}", manual, folder);
                }
                else
                {
                    Logger.WriteLineWarning("Duplicate manual:{0} in folder:{1}", manual, folder);
                }
            }
            catch(Exception ex)
            {
                fullPath = string.Empty;
                Logger.WriteLineError("Faild search manual:{0} in folder:{1}, exception:{2}", manual, folder, ex.Message);
            }

            return fullPath;
        }

        /// <summary>
        /// Removes the hyperlink handler and closes the XPS package so the file is released.
        /// RemoveHandler matches the handler by target and method, so a new delegate instance still
        /// removes it.
        /// </summary>
        private void WindowUnLoaded(object sender, EventArgs e)
        {
            manualViewer.RemoveHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(DocumentViewerRequestNavigate));
            if (_xpsDoc != null)
            {
                _xpsDoc.Close();
                _xpsDoc = null;
            }
        }
        #endregion
    }
}
