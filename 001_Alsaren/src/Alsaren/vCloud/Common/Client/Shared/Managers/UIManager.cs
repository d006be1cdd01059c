/*
 * Tracks which page is on top and builds pages from creators registered per view-model type.
 * ShowPageAsync takes a page from the cache or from its creator and disposes the view model of an
 * uncached page it replaces. It then swaps in a given view model, raises TopPageChanged when the
 * top type changes, and hands over a pending owner before showing the page. The owner overload
 * sets that pending owner and can put the earlier top page back afterwards. Message boxes and the
 * hint indicator come from creators that must be registered before use.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.IUS.Common.Log;

namespace Alsaren.vCloud.Common.Client.Shared.Managers
{
    class UIManager : ClientManager, IUIManager
    {
        /// <summary>
        /// Pages kept for reuse, keyed by view-model type; a cached page's view model is not
        /// disposed when another page replaces it.
        /// </summary>
        private readonly Dictionary<Type, IPage> _cachedPages;
        private readonly Dictionary<Type, Func<IPage>> _pageCreators;
        private Func<string, string, MessageBoxButtonEnum, IPage, string, string, IMessageBox> _messageBoxCreator;
        private Func<IHintMessageIndicator> _hintMessageIndicatorCreator;
        /// <summary>
        /// Null until the first page is shown, so the first TopPageChanged carries a null
        /// OriginalPage.
        /// </summary>
        private Type _topPageType;
        private IPage _topPage;
        public IPage CurrentPage
        {
            get
            {
                return _topPage;
            }
        }
        /// <summary>
        /// Updated only when the shown page implements IMainClientContentView, so it keeps the last
        /// such page while other pages are on top.
        /// </summary>
        public IPage CurrentMainContentPage { get; private set; }
        public event EventHandler<TopPageChangedEvent> TopPageChanged;
        private IHintMessageIndicator _hintMessageIndicator;

        public UIManager()
        {
            _cachedPages = new Dictionary<Type, IPage>();
            _pageCreators = new Dictionary<Type, Func<IPage>>();
        }

        /// <summary>
        /// A second registration for the same type throws DuplicateNameException unless
        /// forceRegister is set; replacing a creator does not evict a page already cached for that
        /// type, and that page keeps being returned.
        /// </summary>
        public void RegisterPageCreator<T>(Func<IPage> pageCreator, bool forceRegister = false) where T : IPageViewModel
        {
            var type = typeof(T);
            if (!forceRegister && _pageCreators.ContainsKey(type))
            {
                throw new System.Data.DuplicateNameException($"Page Creator Type {type} already exists.");
            }
            _pageCreators[type] = pageCreator;
        }

        public void RegisterMessageBoxCreator(Func<string, string, MessageBoxButtonEnum, IPage, string, string, IMessageBox> messageBoxCreator)
        {
            _messageBoxCreator = messageBoxCreator;
        }

        public void RegisterHintMessageIndicatorCreator(Func<IHintMessageIndicator> hintMessageIndicatorCreator)
        {
            _hintMessageIndicatorCreator = hintMessageIndicatorCreator;
        }

        public async Task ShowPageAsync<T>(IPageViewModel dataContext = null, bool needCached = false, bool needDisposeLastPage = true)
            where T : IPageViewModel
        {
            // With a mobile login the previous page's view model is never disposed, whatever the
            // caller asked.
            if (AppManager.Instance.GetManager<IPlatformManager>().LoginSource
                == LoginSource.MobileDevice)
            {
                needDisposeLastPage = false;
            }

            var type = typeof(T);
            Logger.WriteLineInfo($"ShowPageAsync - Page {type}");
            //当前页不是被缓存的话，则关闭
            if (needDisposeLastPage &&
                _topPage != null && _topPage.ViewModel != null && !_cachedPages.ContainsValue(_topPage))
            {
                _topPage.ViewModel.Dispose();
            }

            IPage instance = null;
            // The cache is checked before the creators, so a cached page is reused even when
            // needCached is false; a new page is cached only when needCached is true.
            if (_cachedPages.ContainsKey(type))
            {
                instance = _cachedPages[type];
            }
            else if (_pageCreators.ContainsKey(type))
            {
                instance = _pageCreators[type]();
                if (needCached)
                    _cachedPages[type] = instance;
            }
            else
            {
                throw new System.Data.NoNullAllowedException($"There is no page creator for Type {type}.");
            }

            _topPage = instance;
            if (instance is IMainClientContentView)
            {
                CurrentMainContentPage = instance;
            }
            // A supplied view model replaces the page's own, which is disposed unless it is the
            // same object; a cached page therefore loses its earlier view model.
            if (dataContext != null)
            {
                var lastPageViewModel = instance.ViewModel;
                if (lastPageViewModel != null && !ReferenceEquals(dataContext, lastPageViewModel))
                {
                    lastPageViewModel.Dispose();
                }
                instance.ViewModel = dataContext;
            }

            // Fires only when the type changes, so showing the same page type again raises
            // nothing.
            if (_topPageType != type)
            {
                OnTopPageChanged(new TopPageChangedEvent(_topPageType, type));
                _topPageType = type;
            }

            // The pending owner is used once and cleared, so it applies only to the page shown by
            // this call.
            if (_nextPageOwner != null)
            {
                instance.SetOnwer(_nextPageOwner);
            }
            _nextPageOwner = null;

            await instance.ShowPageAsync();
        }

        /// <summary>
        /// Set by the owner overload just before it calls ShowPageAsync, and read in that call's
        /// synchronous part.
        /// </summary>
        private IPage _nextPageOwner;

        /// <summary>
        /// Shows the page owned by the page shown under ownerPageType (a dialog over an editor window). With
        /// needChangeTopPage false the owner stays the top page while the page is up.
        /// </summary>
        public async Task ShowPageAsync<T>(IPageViewModel dataContext, bool needCached, bool needDisposeLastPage, Type ownerPageType, bool needChangeTopPage)
            where T : IPageViewModel
        {
            // The owner is the current top page when its type is ownerPageType, otherwise a cached
            // page of that type, otherwise null.
            var topPage = _topPage;
            var topPageType = _topPageType;
            _nextPageOwner = topPageType == ownerPageType ? topPage : _cachedPages.TryGetValue(ownerPageType, out var cached) ? cached : null;
            // The inner call runs up to its first await now, setting _topPage and raising
            // TopPageChanged, so the restore below comes after those steps; a missing creator
            // faults the returned task instead of throwing here, and the restore still runs before
            // await rethrows.
            var showing = ShowPageAsync<T>(dataContext, needCached, needDisposeLastPage);
            // TopPageChanged has already been raised for the new page even when the earlier top
            // page is restored.
            if (!needChangeTopPage)
            {
                _topPage = topPage;
                _topPageType = topPageType;
            }
            await showing;
        }

        protected virtual void OnTopPageChanged(TopPageChangedEvent args)
        {
            TopPageChanged?.Invoke(this, args);
        }

        public void ShowHintMessage(string message)
        {
            if (_hintMessageIndicatorCreator == null)
            {
                throw new System.NullReferenceException("Hint message indicator creator is null");
            }

            if (_hintMessageIndicator == null)
            {
                // The indicator is built on the main dispatcher because it is a UI object, and
                // checking there keeps two threads from each creating one.
                AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
                {
                    if (_hintMessageIndicator == null)
                    {
                        _hintMessageIndicator = _hintMessageIndicatorCreator();
                    }
                });
            }
            // No lock is held here: the indicator shows its message on the main dispatcher, which
            // a lock held by a background thread would block.
            _hintMessageIndicator.Show(message);
        }

        /// <summary>
        /// Blocks on Show, and passes empty negative and positive texts to the creator.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, IPage owner = null)
        {
            if (_messageBoxCreator == null)
            {
                throw new System.NullReferenceException("Message box ceator is null");
            }
            return _messageBoxCreator(title, message, messageBoxButtonEnum, owner, "", "").Show();
        }

        public async Task<MessageBoxResult> ShowMessageBoxAsync(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, IPage owner = null
            , string negativeText = "", string positiveText = "")
        {
            var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // A PersonalComputer login uses the registered creator and a MobileDevice login uses
            // the platform dialog helper; any other source returns Cancel without showing
            // anything.
            if (platformManager.LoginSource == LoginSource.PersonalComputer)
            {
                if (_messageBoxCreator == null)
                {
                    throw new System.NullReferenceException("Message box ceator is null");
                }
                return await _messageBoxCreator(title, message, messageBoxButtonEnum, owner, negativeText, positiveText).ShowAsync();
            }
            else if (platformManager.LoginSource == LoginSource.MobileDevice)
            {
                return await platformManager.DialogHelper.AlterMessage(message, title, messageBoxButtonEnum, negativeText, positiveText);
            }
            else
            {
                return MessageBoxResult.Cancel;
            }
        }

        /// <summary>
        /// Only cached pages are found, so a page shown without caching gives default. The view
        /// model is cast to T, and a cached page holding a view model of another type throws
        /// InvalidCastException.
        /// </summary>
        public T GetPage<T>() where T : IPageViewModel
        {
            if (_cachedPages.ContainsKey(typeof(T)))
            {
                return (T)_cachedPages[typeof(T)].ViewModel;
            }
            return default(T);
        }

        /// <summary>
        /// Builds and caches the page ahead of time so later ShowPageAsync&lt;T&gt; calls reuse it;
        /// throws if the type is already cached or has no creator.
        /// </summary>
        public void CachePage<T>() where T : IPageViewModel
        {
            var type = typeof(T);
            if (_cachedPages.ContainsKey(type))
            {
                throw new InvalidOperationException($"Page Type {type} exist");
            }

            if (!_pageCreators.ContainsKey(type))
            {
                throw new System.Data.NoNullAllowedException($"There is no page creator for Type {type}.");
            }
            _cachedPages[type] = _pageCreators[type]();

        }
    }

}
