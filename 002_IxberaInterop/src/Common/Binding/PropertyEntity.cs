/*
 * Wraps a native entity-reference property from Ixbera.Common.dll as a managed bindable property
 * whose value is an IEntity. Reads go through a managed cache that is filled lazily from the
 * native getter, and writes update the cache and the native object together. The native
 * value-changed callback refreshes the cache before it forwards the change to managed subscribers.
 * Create, select and unlink commands start coroutines that end by assigning Value. Their
 * visibility is recomputed whenever a property change named Editable, Creator, Selector or
 * Unlinking is seen, and a static constructor registers a factory so native handles can be wrapped
 * by type name.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyEntity
    :   Property,
        IPropertyEntity
    {
        #region Native C API Imports

        /// <summary>
        /// P/Invoke bindings; each entry point name is TypePrefix followed by the operation, so the
        /// prefix must match the exported C symbols exactly.
        /// </summary>
        static class Native
        {
            public const String TypePrefix =
                "Ixbera_Common_Binding_PropertyEntity_";

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "SubscribeValueExpired")]
            public static extern void
            SubscribeValueExpired(
                IntPtr handleSelf,
                ValueExpiredCallback handler);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
            public static extern void
            UnsubscribeValueExpired(
                IntPtr handleSelf,
                ValueExpiredCallback handler);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "SubscribeValueChanged")]
            public static extern void
            SubscribeValueChanged(
                IntPtr handleSelf,
                ValueChangedCallback handler);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
            public static extern void
            UnsubscribeValueChanged(
                IntPtr handleSelf,
                ValueChangedCallback handler);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "GetValue")]
            public static extern IntPtr
            GetValue(
                IntPtr handleSelf);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "SetValue")]
            public static extern void
            SetValue(
                IntPtr handleSelf,
                IntPtr value);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr
            Instantiate();

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr
            Upcast(
                IntPtr handleSelf);

            /// <summary>
            /// Entity values cross the boundary as raw pointers; the managed lambdas in
            /// SubscribeNativeEvents convert them with EntityHelper before raising events.
            /// </summary>
            public delegate void ValueExpiredCallback(
                    IntPtr currentValue,
                    IntPtr futureValue);

            public delegate void ValueChangedCallback(
                    IntPtr previousValue,
                    IntPtr currentValue);
        }

        #endregion // Native C API Imports

        #region Events

        event ValueExpiredHandler<IEntity> _ValueExpired;
        /// <summary>
        /// Managed subscribers attach here; the event is raised only from the native expiry
        /// callback built in SubscribeNativeEvents.
        /// </summary>
        public event ValueExpiredHandler<IEntity> ValueExpired
        {
            add    { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }

        event ValueChangedHandler<IEntity> _ValueChanged;
        public event ValueChangedHandler<IEntity> ValueChanged
        {
            add    { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        /// <summary>
        /// The callbacks are held in fields so the delegates stay reachable while native code keeps
        /// function pointers to them, and so the same instances can be passed to the unsubscribe
        /// calls.
        /// </summary>
        Native.ValueExpiredCallback _NativeValueExpired;
        Native.ValueChangedCallback _NativeValueChanged;

        void SubscribeNativeEvents()
        {
            // Expiry only forwards the converted pair; unlike the change callback it leaves
            // CachedValue untouched.
            _NativeValueExpired = (currentValue, futureValue) =>
                _ValueExpired?.Invoke(this,
                        new ValueExpiredArgs<IEntity>(
                            EntityHelper.NativeToManaged(currentValue),
                            EntityHelper.NativeToManaged(futureValue)));
            Native.SubscribeValueExpired(
                NativeHandle, _NativeValueExpired);

            _NativeValueChanged = (previousValue, currentValue) =>
            {
                // The cache is refreshed before ValueChanged is raised, so a handler that reads
                // Value sees the new entity instead of the stale one.
                CachedValue = EntityHelper.NativeToManaged(currentValue);
                _ValueChanged?.Invoke(this,
                        new ValueChangedArgs<IEntity>(
                            EntityHelper.NativeToManaged(previousValue),
                            EntityHelper.NativeToManaged(currentValue)));
            };
            Native.SubscribeValueChanged(
                NativeHandle, _NativeValueChanged);
        }

        void UnsubscribeNativeEvents()
        {
            // Passes the same delegate instances that SubscribeNativeEvents registered, then drops
            // the references.
            Native.UnsubscribeValueExpired(
                NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;

            Native.UnsubscribeValueChanged(
                NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        #endregion // Events

        #region Properties

        public IntPtr NativeHandle { get; }

        public IProperty<IEntity> Source { get; set; }

        /// <summary>
        /// Reads may reach the native getter through the lazy cache; writes always go to both the
        /// cache and native.
        /// </summary>
        public IEntity Value
        {
            get => GetCachedValue();
            set => SetCachedValue(value);
        }

        public Type Type => typeof(IEntity);

        /// <summary>
        /// Constant; every instance reports the Link presentation.
        /// </summary>
        public EntityPresenter Presentation => 
            EntityPresenter.Link;

        public ICommand CreateCommand { get; }
        public ICommand SelectCommand { get; }
        public ICommand UnlinkCommand { get; }

        EntityCreator _Creator;
        /// <summary>
        /// Assigned through the base Set helper; HandlePropertyChanged reacts to this property name
        /// by refreshing command visibility.
        /// </summary>
        public EntityCreator Creator
        {
            get => _Creator;
            set => Set(ref _Creator, value);
        }

        EntitySelector _Selector;
        public EntitySelector Selector
        {
            get => _Selector;
            set => Set(ref _Selector, value);
        }

        bool _Unlinking;
        public bool Unlinking
        {
            get => _Unlinking;
            set => Set(ref _Unlinking, value);
        }

        #endregion // Properties

        #region Commands

        /// <summary>
        /// The command methods only schedule coroutines; Value changes later, when the routine
        /// reaches its assignment.
        /// </summary>
        public void Create()
        {
            Coroutine.Run(CreateRoutine, nameof(CreateRoutine));
        }

        public void Select()
        {
            Coroutine.Run(SelectRoutine, nameof(SelectRoutine));
        }

        public void Unlink()
        {
            Coroutine.Run(UnlinkRoutine, nameof(UnlinkRoutine));
        }

        #endregion // Commands

        #region Value handling

        /// <summary>
        /// Null is read as "not fetched yet", so a referenced entity that is itself null cannot be
        /// told apart from an empty cache.
        /// </summary>
        IEntity CachedValue { get; set; }

        IEntity GetCachedValue()
        {
            // While the native value is null, every read calls the native getter again, because
            // the cache never becomes non-null.
            if (CachedValue == null)
            {
                CachedValue =
                    EntityHelper.NativeToManaged(
                        Native.GetValue(NativeHandle));
            }

            return CachedValue;
        }

        /// <summary>
        /// The cache is written first and nothing is compared with the old value, so assigning the
        /// same entity again still calls native SetValue.
        /// </summary>
        void SetCachedValue(IEntity value)
        {
            CachedValue = value;
            Native.SetValue(
                NativeHandle,
                EntityHelper.ManagedToNative(value));
        }

        #endregion // Value handling

        #region IProperty implementation

        /// <summary>
        /// A null argument casts to a null IEntity and clears the reference; an object that is not
        /// an IEntity throws InvalidCastException.
        /// </summary>
        public override void Set(Object value)
        {
            Value = (IEntity)value;
        }

        public override Object Get()
        {
            return Value;
        }

        #endregion // IProperty implementation

        #region Lifecycle

        /// <summary>
        /// Creates a new native object and wraps it through the handle constructor.
        /// </summary>
        public PropertyEntity()
        :   this(Native.Instantiate())
        {}


        /// <summary>
        /// The base class receives the upcast pointer, while NativeHandle keeps the derived pointer
        /// that the type-specific entry points need.
        /// </summary>
        public PropertyEntity(IntPtr nativeHandle)
        :   base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;

            // Backing fields are written directly, so no change notifications are raised before
            // HandlePropertyChanged is attached.
            _Creator   = null;
            _Selector  = null;
            _Unlinking = false;

            // The commands must exist before UpdateCommands runs, because it sets their Visible
            // flags.
            CreateCommand = new Ixbera.Base.Binding.Command
            {
                Caption = Format.Caption("Create"),
                Description = "Creates a new entity to be referenced.",
                Glyph = GlyphType.EntityCreate,
                Action = Create
            };

            SelectCommand = new Ixbera.Base.Binding.Command
            {
                Caption = Format.Caption("Select"),
                Description = "Selects an existing entity to be referenced.",
                Glyph = GlyphType.EntitySelect,
                Action = Select
            };

            UnlinkCommand = new Ixbera.Base.Binding.Command
            {
                Caption = Format.Caption("Unlink"),
                Description = "Unlinks the currently referenced entity.",
                Glyph = GlyphType.EntityClear,
                Action = Unlink
            };

            SubscribeNativeEvents();

            // With Creator and Selector null and Unlinking false, all three commands start hidden
            // whatever Editable is.
            UpdateCommands();

            // Attached last; from here on, changes to the four watched names go through
            // HandlePropertyChanged.
            PropertyChanged += HandlePropertyChanged;
        }

        /// <summary>
        /// When the garbage collector finalizes the wrapper, the native callbacks are detached.
        /// </summary>
        ~PropertyEntity()
        {
            UnsubscribeNativeEvents();
        }

        #endregion // Lifecycle

        #region Helpers

        /// <summary>
        /// Example: with Editable true, Creator set, Selector null and Unlinking true, Create and
        /// Unlink are shown and Select is hidden; with Editable false all three are hidden.
        /// </summary>
        void UpdateCommands()
        {
            CreateCommand.Visible = Editable && Creator  != null;
            SelectCommand.Visible = Editable && Selector != null;
            UnlinkCommand.Visible = Editable && Unlinking;
        }

        /// <summary>
        /// Resumes after the value from Creator.Begin is yielded, then assigns Creator.Entity only
        /// when it is non-null, so a null result leaves Value unchanged.
        /// </summary>
        IEnumerator CreateRoutine(ICoroutineExecution execution)
        {
            if (Creator != null)
            {
                yield return Creator.Begin();

                if (Creator.Entity != null)
                {
                    Value = Creator.Entity;
                }
            }
        }

        /// <summary>
        /// Each non-null selected entity is assigned in turn, so the last one wins: for [A, null,
        /// B] Value becomes A and then B, with two native SetValue calls. An empty selection
        /// changes nothing.
        /// </summary>
        IEnumerator SelectRoutine(ICoroutineExecution execution)
        {
            if (Selector != null)
            {
                yield return Selector.Begin();

                foreach (var selectedEntity in Selector.Entities)
                {
                    if (selectedEntity != null)
                    {
                        Value = selectedEntity;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the reference at once; the single yield only satisfies the iterator signature.
        /// </summary>
        IEnumerator UnlinkRoutine(ICoroutineExecution execution)
        {
            Value = null;
            yield return null;
        }

        /// <summary>
        /// The four watched names all trigger the same recompute; any other property name is
        /// ignored.
        /// </summary>
        void HandlePropertyChanged(
            Object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Editable):  UpdateCommands(); break;
                case nameof(Creator):   UpdateCommands(); break;
                case nameof(Selector):  UpdateCommands(); break;
                case nameof(Unlinking): UpdateCommands(); break;
            }
        }

        #endregion // Helpers

        #region Registration

        /// <summary>
        /// Factory passed to the registry; it wraps an existing native handle without calling
        /// Instantiate.
        /// </summary>
        static SharedObject Create(IntPtr nativeHandle)
        {
            return new PropertyEntity(nativeHandle);
        }

        /// <summary>
        /// A static constructor runs once, before the type is first used, so the factory is
        /// registered only after something touches PropertyEntity.
        /// </summary>
        static PropertyEntity()
        {
            SharedTypeRegistry.RegisterFactory(
                nameof(PropertyEntity), Create);
        }

        #endregion // Registration
    }
}
