/*
 * Registry that hands out an opaque token for each registered widget and looks widgets up through
 * those tokens. Removal matches tokens by reference.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Models.Base.Utilities
{
	public class WidgetRegistry
	{
		private class Token : IToken
		{
			public Token(IWidget widget)
			{
				Widget = widget;
			}

			public IWidget Widget { get; private set; }
		}

		private readonly List<Token> _tokens;

        /// <summary>
		/// Constructor
        /// </summary>
		public WidgetRegistry()
        {
			_tokens = new List<Token>();
        }

		public IToken Register(IWidget widget)
		{
			var newToken = new Token(widget);
			_tokens.Add(newToken);

			return newToken;
		}

		public IWidget Unregister(IToken token)
		{
			// Tokens not created by this class fail the cast, and a token that was already removed
			// returns null.
			bool result = _tokens.Remove((Token) token);
			if (result == true)
			{
				return ((Token) token).Widget;
			}

			return null;
		}

		public T GetWidget<T>(IToken token) where T : class, IWidget
		{
			var specificToken = (Token) token;
		    // Searches from the most recent registration for a widget that matches the token's
		    // widget, so the passed token need not still be registered.
		    var widgetToken = _tokens.LastOrDefault(x => x.Widget.Match(specificToken.Widget));
		    if (widgetToken != null)
		    {
		        return widgetToken.Widget as T;
		    }

			return null;
		}

		public IEnumerable<T> GetWidgets<T>() where T : class, IWidget
		{
			return _tokens.Where(token => token.Widget is T).Select(token => token.Widget as T);
		}
	}
}
