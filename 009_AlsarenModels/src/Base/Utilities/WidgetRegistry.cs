/*
 * Registers widgets by returning one opaque token per registration and looks widgets up by token
 * match or by type, in registration order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Models.Base.Utilities
{
	public class WidgetRegistry
	{
		private class Token : IToken
		{
			public IWidget Widget
			{
				get;
				private set;
			}

			public Token(IWidget widget)
			{
				Widget = widget;
			}
		}

		private readonly List<Token> _tokens;

		public WidgetRegistry()
		{
			_tokens = new List<Token>();
		}

		public IToken Register(IWidget widget)
		{
			Token token = new Token(widget);
			_tokens.Add(token);
			return token;
		}

		public IWidget Unregister(IToken token)
		{
			// Tokens are found by reference, so only a token returned by this registry's Register
			// is removed; the cast requires this private token type.
			if (_tokens.Remove((Token)token))
			{
				return ((Token)token).Widget;
			}
			return null;
		}

		public T GetWidget<T>(IToken token) where T : class, IWidget
		{
			Token specificToken = (Token)token;
			// Takes the most recently registered widget whose Match accepts the token's widget,
			// which need not be the token's own widget; null if nothing matches or the match is
			// not a T.
			Token lastMatch = (from x in _tokens
			where x.Widget.Match(specificToken.Widget)
			select x).LastOrDefault();
			if (lastMatch != null)
			{
				return lastMatch.Widget as T;
			}
			return null;
		}

		public IEnumerable<T> GetWidgets<T>() where T : class, IWidget
		{
			return from token in _tokens
			where token.Widget is T
			select token.Widget as T;
		}
	}
}
