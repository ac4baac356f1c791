/*
 * Base for bindable features: a caption, a description and four flags, each written through the
 * inherited Set so that changes raise property notifications. Event, EntityTableView and the value
 * properties all derive from it and inherit these defaults. Every feature is created with the Nil
 * id. Its texts start empty, Reflected and Visible start on, and Persistent and Focused start off.
 */
using System.ComponentModel;

namespace Ixbera.Base.Binding
{
    public abstract class Feature : ViewModel, IFeature
    {
        #region Fields

        private string _caption;

        private string _description;

        private bool _reflected;

        private bool _persistent;

        private bool _visible;

        private bool _focused;

        #endregion

        #region IFeature

        public string Caption
        {
            get { return _caption; }
            set { Set(ref _caption, value); }
        }

        public string Description
        {
            get { return _description; }
            set { Set(ref _description, value); }
        }

        public bool Reflected
        {
            get { return _reflected; }
            set { Set(ref _reflected, value); }
        }

        public bool Persistent
        {
            get { return _persistent; }
            set { Set(ref _persistent, value); }
        }

        public bool Visible
        {
            get { return _visible; }
            set { Set(ref _visible, value); }
        }

        public bool Focused
        {
            get { return _focused; }
            set { Set(ref _focused, value); }
        }

        #endregion

        #region Construction

        public Feature()
            : base(UniqueId.Nil)
        {
            _caption = string.Empty;
            _description = string.Empty;
            _reflected = true;
            _persistent = false;
            _visible = true;
            _focused = false;
        }

        #endregion
    }
}
