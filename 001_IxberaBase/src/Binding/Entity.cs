/*
 * Base for view models that own a list of features and follow a guarded lifecycle. Initialize and
 * Destroy each call their virtual hook at most once, and each sets its flag only after the hook
 * returns, so a hook that throws can be run again. Commands filters the feature list lazily.
 * PersistenceLayout is built on first read by reflecting over public properties in name order and
 * keeping the persistent feature values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;

namespace Ixbera.Base.Binding
{
	public abstract class Entity : ViewModel, IEntity
	{
		public Boolean Initialized { get; private set; }
		public Boolean Destroyed { get; private set; }

		private List<IFeature> _persistenceLayout;
		private bool _Persistent;
		private bool _Restricted;

		public bool Persistent
		{
			get => _Persistent;
			set => _Persistent = value;
		}

		public bool Restricted
		{
			get => _Restricted;
			set => _Restricted = value;
		}

		public ObservableCollection<IFeature> Features { get; }

		/// <summary>
		/// This is an iterator, so the filter runs again on every enumeration and picks up features
		/// added later.
		/// </summary>
		public IEnumerable<Command> Commands
		{
			get
			{
				foreach (var feature in Features)
				{
					if (feature is Command command)
					{
						yield return command;
					}
				}
			}
		}

		public IEnumerable<IFeature> PersistenceLayout
		{
			get
			{
				// The list is built once and cached; property values that change afterwards are
				// not reflected in it.
				if (_persistenceLayout == null)
				{
					this.InitializePersistenceLayout();
				}

				return _persistenceLayout;
			}
		}

		public void Initialize(IReadOnlyEntityList dependencies)
		{
			if (this.Initialized)
				return;

			this.OnInitialize(dependencies);

			//
			// Set flag once Initialization is complete
			//

			this.Initialized = true;
		}

		public void Destroy()
		{
			if (this.Destroyed)
				return;

			this.OnDestroy();

			//
			// Set flag once Destruction is complete
			//

			this.Destroyed = true;
		}

		public void RaiseInspectorOpen()
		{
			this.OnInspectorOpen();
		}

		public void RaiseInspectorClose()
		{
			this.OnInspectorClose();
		}

		protected virtual void OnInitialize(IReadOnlyEntityList dependencies) { }
		protected virtual void OnDestroy() { }

		/// <summary>
		/// A negative index appends; any other index inserts at that position, and
		/// ObservableCollection throws ArgumentOutOfRangeException when the index exceeds the
		/// count.
		/// </summary>
		protected T AddFeature<T>(T feature, Int32 index = -1) where T : IFeature
		{
			if (index < 0)
				this.Features.Add(feature);
			else
				this.Features.Insert(index, feature);
			return feature;
		}

		/// <summary>
		/// Creates a feature, lets init set it up, then adds it as the overload above does.
		/// </summary>
		protected T AddFeature<T>(Int32 index, Action<T> init) where T : IFeature, new()
		{
			var feature = new T();
			init(feature);
			return AddFeature(feature, index);
		}

		//
		// Private methods
		//

		private void InitializePersistenceLayout()
		{
			_persistenceLayout = new List<IFeature>();

			var properties = GetType().GetProperties();

			// Sorting by name gives a fixed order, because GetProperties does not promise one; for
			// example, properties Zoom and Alpha end up with Alpha first.
			Array.Sort(properties, delegate (PropertyInfo p1, PropertyInfo p2)
			{
				return String.Compare(p1.Name, p2.Name);
			});

			foreach (var p in properties)
			{
				// PersistenceLayout is among the properties read here, but its getter already sees
				// the list assigned above, so reading it does not recurse.
				var o = p.GetValue(this);

				if (o is IFeature feature && feature.Persistent)
				{
					_persistenceLayout.Add(feature);
				}
			}
		}

		//
		// Protected virtual methods
		//

		protected virtual void OnInspectorOpen() { }
		protected virtual void OnInspectorClose() { }

		//
		// Private event handlers
		//

		private void HandleFeaturePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(IProperty<object>.Value))
			{
				if (sender is IProperty p)
				{
					RaisePropertyChanged(p.Name);
				}
			}
		}

		public Entity(UniqueId id) : base(id)
		{
			this.Initialized = false;
			this.Destroyed = false;
			this.Features = new ObservableCollection<IFeature>();

			this._Persistent = true;
			this._Restricted = false;
		}
	}
}
