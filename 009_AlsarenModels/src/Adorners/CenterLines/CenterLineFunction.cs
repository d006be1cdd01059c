using System;
using System.Collections.Generic;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Adorners.CenterLines
{
    /// <summary>
    /// Written from its callers (the touch panel's centre line switch): the centre line drawn over a visual while Visible, offered while IsAvailable.
    /// A visual lists it under the name "CenterLine"; each change of its state raises StateChanged.
    /// </summary>
    public class CenterLineFunction : FunctionBase
    {
        public CenterLineFunction(IVisual visual)
        {
            Name = "CenterLine";
            Visual = visual;
            IsEnabled = true;
        }

        public IVisual Visual { get; private set; }

        /// <summary>
        /// Whether the visual's probe and application offer it.
        /// </summary>
        public bool IsEnabled { get; set; }

        private bool _visible;

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (Equals(_visible, value)) return;
                _visible = value;
                OnStateChanged();
            }
        }

        private bool _isAvailable = true;

        public bool IsAvailable
        {
            get { return _isAvailable; }
            set
            {
                if (_isAvailable == value) return;
                _isAvailable = value;
                OnStateChanged();
            }
        }
    }
}
