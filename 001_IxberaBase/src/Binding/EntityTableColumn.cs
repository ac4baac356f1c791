/*
 * Base for a table column view model, holding header, alignment, width and visibility, plus an
 * Items collection that each subclass refills from a sequence of entities in UpdateItems. The
 * defaults are an empty header, right alignment, width 64 and visible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Ixbera.Base.Async;
using Ixbera.Base.Binding;

namespace Ixbera.Base.Binding
{
	public abstract class EntityTableColumn : ViewModel
	{
		private String _Header;
		private String _Alignment;
		private Int32 _Width;
		private Boolean _Visible;

		public abstract void UpdateItems(IEnumerable<IEntity> entities);

		public String Header
		{
			get => _Header;
			set => Set(ref _Header, value, nameof(Header));
		}

		public String Alignment
		{
			get => _Alignment;
			set => Set(ref _Alignment, value, nameof(Alignment));
		}

		public Int32 Width
		{
			get => _Width;
			set => Set(ref _Width, value, nameof(Width));
		}

		public Boolean Visible
		{
			get => _Visible;
			set => Set(ref _Visible, value, nameof(Visible));
		}

		public ObservableCollection<Object> Items { get; }

		/// <summary>
		/// Every column is created with UniqueId.Nil as its id, so all columns share one id.
		/// </summary>
		public EntityTableColumn() : base(UniqueId.Nil)
		{
			_Header = String.Empty;
			_Alignment = "Right";
			_Width = 64;
			_Visible = true;

			Items = new ObservableCollection<Object>();
		}
	}
}
