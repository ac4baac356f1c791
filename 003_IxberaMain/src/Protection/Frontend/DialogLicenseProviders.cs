/*
 * Manages a list of license providers (dongles and uplinks) held in a LicenseProviderRegistry, and
 * lets the user pick one to produce a configured ILicenseDongle or ILicenseUplink in
 * SelectedProvider. Each public command action starts a coroutine. The add, edit, remove and clear
 * routines change the registry's provider list and then write it back through LicenseProviderFile,
 * while the refresh routine reads the file and tests each entry's availability. The registry lives
 * in RegistryProperty, and each replacement of its value runs HandleRegistryChanged, which moves
 * the list and selection subscriptions from the old registry to the new one. Those subscriptions
 * clear every other provider's selection when one becomes selected.
 */
namespace Ixbera.Main.Protection.Frontend
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Ixbera.Base;
    using Ixbera.Base.Async;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Text;
    using Ixbera.Main.Binding;
    using Application = Ixbera.Main.Application;

    public sealed class DialogLicenseProviders : Dialog
    {
        #region instance fields

        /// <summary>
        /// Holds the exact delegate attached to each provider's SelectedProperty, because a newly
        /// built lambda would not equal the attached one and -= would remove nothing. Each provider
        /// is a key at most once, since Dictionary.Add throws on a duplicate key.
        /// </summary>
        private IDictionary<ILicenseProviderInfo, ValueChangedHandler<Logical>> HandlerLambdas { get; }

        private bool Refreshing { get; set; }

        #endregion

        #region interface properties

        public IPropertyEntity RegistryProperty { get; }

        public ICommand AddDongleCommand { get; }

        public ICommand AddUplinkCommand { get; }

        public ICommand RefreshCommand { get; }

        public ICommand EditCommand { get; }

        public ICommand RemoveCommand { get; }

        public ICommand ClearCommand { get; }

        public ICommand OkCommand { get; }

        #endregion

        #region auto properties

        public ILicenseProvider SelectedProvider { get; private set; }

        #endregion

        #region properties

        /// <summary>
        /// Typed view of RegistryProperty.Value. The as cast yields null when the value is null or
        /// is not a LicenseProviderRegistry. Setting it goes through the property, so each
        /// assignment raises ValueChanged and runs HandleRegistryChanged.
        /// </summary>
        LicenseProviderRegistry Registry

        {
            get => RegistryProperty.Value as LicenseProviderRegistry; set => RegistryProperty.Value = value;
        }

        #endregion

        #region interface methods

        /// <summary>
        /// Each command action only schedules a coroutine and returns at once; the work happens
        /// when the coroutine runs.
        /// </summary>
        public void AddDongle()
        {
            Coroutine.Run(AddDongleRoutine, nameof(AddDongleRoutine));
        }

        public void AddUplink()
        {
            Coroutine.Run(AddUplinkRoutine, nameof(AddUplinkRoutine));
        }

        public void Refresh()
        {
            Coroutine.Run(RefreshProvidersRoutine, nameof(RefreshProvidersRoutine));
        }

        public void Edit()
        {
            Coroutine.Run(EditProviderRoutine, nameof(EditProviderRoutine));
        }

        public void Remove()
        {
            Coroutine.Run(RemoveProviderRoutine, nameof(RemoveProviderRoutine));
        }

        public void Clear()
        {
            Coroutine.Run(ClearProvidersRoutine, nameof(ClearProvidersRoutine));
        }

        /// <summary>
        /// Accepts the first selected provider if it is marked Available, builds a new dongle or
        /// uplink object from its stored fields, stores it in SelectedProvider and closes. With no
        /// selection, an unavailable selection, or a provider of neither type, the dialog stays
        /// open and SelectedProvider keeps its previous value.
        /// </summary>
        public void Ok()
        {
            // An inactive dialog ignores the action, so SelectedProvider is not changed and Close
            // is not called.
            if (!Active)
            {
                return;
            }

            IEnumerable<ILicenseProviderInfo> selectedProviders = Registry.Providers.Where(provider => provider.Selected);

            if (selectedProviders.Count() > 0)
            {
                ILicenseProviderInfo selectedProviderInfo = selectedProviders.First();

                if (selectedProviderInfo.Available)
                {
                    switch (selectedProviderInfo)
                    {
                        case ILicenseDongleInfo dongleInfo:
                        {
                            ILicenseDongle dongle = Application.Instance.DataProvider.CreateLicenseDongle();
                            dongle.DeviceId = dongleInfo.DeviceId;
                            dongle.DevicePassCode = dongleInfo.DevicePasscode;
                            SelectedProvider = dongle;

                            Close();

                            break;
                        }

                        case ILicenseUplinkInfo uplinkInfo:
                        {
                            ILicenseUplink uplink = Application.Instance.DataProvider.CreateLicenseUplink();
                            uplink.UserLogin = uplinkInfo.UserEmail;
                            uplink.UserPassword = uplinkInfo.UserPassword;
                            uplink.RemoteHost = uplinkInfo.RemoteHost;
                            SelectedProvider = uplink;

                            Close();

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opening runs the same routine as the Refresh command, which loads the providers file and
        /// replaces the registry built in the constructor.
        /// </summary>
        protected override void OnOpened()
        {
            Coroutine.Run(RefreshProvidersRoutine, nameof(RefreshProvidersRoutine));
        }

        protected override void OnClosed()
        {
            // Setting null runs HandleRegistryChanged, which detaches the list handler and every
            // provider's selection handler. The next open reloads the registry from the file.
            Registry = null;
        }

        #endregion

        #region auxiliary methods

        /// <summary>
        /// RefreshProvidersRoutine disables every command, Ok included, while the registry is being
        /// reloaded and checked; UnlockCommands re-enables them all at the end.
        /// </summary>
        private void LockCommands()
        {
            AddDongleCommand.Enabled = false;
            AddUplinkCommand.Enabled = false;
            RefreshCommand.Enabled = false;
            EditCommand.Enabled = false;
            RemoveCommand.Enabled = false;
            ClearCommand.Enabled = false;
            OkCommand.Enabled = false;
        }

        private void UnlockCommands()
        {
            AddDongleCommand.Enabled = true;
            AddUplinkCommand.Enabled = true;
            RefreshCommand.Enabled = true;
            EditCommand.Enabled = true;
            RemoveCommand.Enabled = true;
            ClearCommand.Enabled = true;
            OkCommand.Enabled = true;
        }

        /// <summary>
        /// Clears the selection on every other provider. Those writes raise ValueChanged again, but
        /// HandleProviderSelectionChanged acts only on a True value, so the deselections do not
        /// recurse.
        /// </summary>
        private void EnforceSingleSelection(ILicenseProviderInfo lastSelection)
        {
            foreach (ILicenseProviderInfo provider in Registry.Providers)
            {
                if (provider != lastSelection)
                {
                    provider.Selected = false;
                }
            }
        }

        /// <summary>
        /// Wraps the handler in a closure so the callback knows which provider raised it, and
        /// records the closure so UnsubscribeProvider can detach that same delegate.
        /// </summary>
        private void SubscribeProvider(ILicenseProviderInfo provider)
        {
            ValueChangedHandler<Logical> lambda = (s, a) =>
            {
                HandleProviderSelectionChanged(s, a, provider);
            };

            HandlerLambdas.Add(provider, lambda);

            provider.SelectedProperty.ValueChanged += lambda;
        }

        private void UnsubscribeProvider(ILicenseProviderInfo provider)
        {
            // The indexer throws KeyNotFoundException for a provider that was never subscribed.
            ValueChangedHandler<Logical> lambda = HandlerLambdas[provider];

            HandlerLambdas.Remove(provider);

            provider.SelectedProperty.ValueChanged -= lambda;
        }

        #endregion

        #region event handler

        /// <summary>
        /// Keeps subscriptions in step with the registry value. The old registry loses its list
        /// handler and its per-provider handlers, and the new one gains them. A null on either side
        /// is skipped.
        /// </summary>
        private void HandleRegistryChanged(object sender, ValueChangedArgs<IEntity> e)
        {
            if (e.PreviousValue is LicenseProviderRegistry previousRegistry)
            {
                previousRegistry.ProviderList.ItemsChanged -= HandleProvidersListItemsChanged;

                foreach (ILicenseProviderInfo provider in previousRegistry.ProviderList)
                {
                    UnsubscribeProvider(provider);
                }
            }

            if (e.CurrentValue is LicenseProviderRegistry currentRegistry)
            {
                currentRegistry.ProviderList.ItemsChanged += HandleProvidersListItemsChanged;

                foreach (ILicenseProviderInfo provider in currentRegistry.ProviderList)
                {
                    SubscribeProvider(provider);
                }
            }
        }

        /// <summary>
        /// Tracks items added to or removed from the current list so each provider in it stays
        /// subscribed once. Other actions are ignored.
        /// </summary>
        private void HandleProvidersListItemsChanged(object sender, ListItemsChangedArgs e)
        {
            switch (e.Action)
            {
                case ListItemsChangedAction.Insert:
                {
                    SubscribeProvider((ILicenseProviderInfo)e.Item);

                    break;
                }

                case ListItemsChangedAction.Remove:
                {
                    UnsubscribeProvider((ILicenseProviderInfo)e.Item);

                    break;
                }
            }
        }

        /// <summary>
        /// Only a change to True matters: the provider that just became selected is kept and all
        /// others are deselected.
        /// </summary>
        private void HandleProviderSelectionChanged(object sender, ValueChangedArgs<Logical> e, ILicenseProviderInfo provider)
        {
            if (e.CurrentValue == Logical.True)
            {
                EnforceSingleSelection(provider);
            }
        }

        #endregion

        #region coroutine

        /// <summary>
        /// Edits a new dongle entry in a child dialog. Only if the dialog was not cancelled is the
        /// entry appended, which subscribes it through the ItemsChanged handler, and the list is
        /// then written to the file.
        /// </summary>
        private IEnumerator AddDongleRoutine(ICoroutineExecution execution)
        {
            LicenseDongleInfo info = new LicenseDongleInfo();
            DialogEditDongleInfo dialog = new DialogEditDongleInfo(info);

            yield return dialog.Begin();

            if (!dialog.Cancelled)
            {
                Registry.ProviderList.Add(info);

                yield return Coroutine.Run(WriteProvidersFileRoutine, nameof(WriteProvidersFileRoutine));
            }
        }

        private IEnumerator AddUplinkRoutine(ICoroutineExecution execution)
        {
            LicenseUplinkInfo info = new LicenseUplinkInfo();
            // Pre-fills a default remote host that the uplink dialog can change.
            info.RemoteHost = "access.ixbera.com";
            DialogEditUplinkInfo dialog = new DialogEditUplinkInfo(info);

            yield return dialog.Begin();

            if (!dialog.Cancelled)
            {
                Registry.ProviderList.Add(info);

                yield return Coroutine.Run(WriteProvidersFileRoutine, nameof(WriteProvidersFileRoutine));
            }
        }

        /// <summary>
        /// Waits, reloads the registry from the file, and then builds a temporary dongle or uplink
        /// for each entry to run CheckAvailability, storing the result in Available. Entries of
        /// neither type are left untouched. Commands stay disabled from start to end.
        /// </summary>
        private IEnumerator RefreshProvidersRoutine(ICoroutineExecution execution)
        {
            LockCommands();

            yield return Coroutine.Wait(1000);

            // Awaited before the loop because ReadProvidersFileRoutine replaces Registry, and the
            // loop must run over the newly loaded list.
            yield return Coroutine.Run(ReadProvidersFileRoutine, nameof(ReadProvidersFileRoutine));

            foreach (IEntity dataInfo in Registry.ProviderList)
            {
                switch (dataInfo)
                {
                    case ILicenseDongleInfo dongleInfo:
                    {
                        ILicenseDongle dongle = Application.Instance.DataProvider.CreateLicenseDongle();
                        dongle.DeviceId = dongleInfo.DeviceId;
                        dongle.DevicePassCode = dongleInfo.DevicePasscode;
                        dongleInfo.Available = dongle.CheckAvailability();

                        break;
                    }

                    case ILicenseUplinkInfo uplinkInfo:
                    {
                        ILicenseUplink uplink = Application.Instance.DataProvider.CreateLicenseUplink();
                        uplink.RemoteHost = uplinkInfo.RemoteHost;
                        uplink.UserLogin = uplinkInfo.UserEmail;
                        uplink.UserPassword = uplinkInfo.UserPassword;
                        uplinkInfo.Available = uplink.CheckAvailability();

                        break;
                    }
                }
            }

            yield return Coroutine.Wait(1000);

            UnlockCommands();
        }

        /// <summary>
        /// Opens the editor for the first selected provider, which edits that entry in place. The
        /// file is written afterwards in every case, even with no selection or a cancelled dialog.
        /// </summary>
        private IEnumerator EditProviderRoutine(ICoroutineExecution execution)
        {
            ILicenseProviderInfo selectedProvider = Registry.ProviderList.Filter<ILicenseProviderInfo>().Where(provider => provider.Selected).FirstOrDefault();

            if (selectedProvider != null)
            {
                switch (selectedProvider)
                {
                    case ILicenseDongleInfo dongleInfo:
                    {
                        DialogEditDongleInfo dialog = new DialogEditDongleInfo(dongleInfo);

                        yield return dialog.Begin();

                        break;
                    }

                    case ILicenseUplinkInfo uplinkInfo:
                    {
                        DialogEditUplinkInfo dialog = new DialogEditUplinkInfo(uplinkInfo);

                        yield return dialog.Begin();

                        break;
                    }
                }
            }

            yield return Coroutine.Run(WriteProvidersFileRoutine, nameof(WriteProvidersFileRoutine));
        }

        /// <summary>
        /// Removes only the first selected entry, which is the single selected one while
        /// EnforceSingleSelection holds. The removal raises ItemsChanged, which unsubscribes it.
        /// The file is written only when something was removed.
        /// </summary>
        private IEnumerator RemoveProviderRoutine(ICoroutineExecution execution)
        {
            IEnumerable<ILicenseProviderInfo> selectedProviders = Registry.ProviderList.Filter<ILicenseProviderInfo>().Where(provider => provider.Selected);

            if (selectedProviders.Count() > 0)
            {
                Registry.ProviderList.Remove(selectedProviders.First());

                yield return Coroutine.Run(WriteProvidersFileRoutine, nameof(WriteProvidersFileRoutine));
            }
        }

        /// <summary>
        /// Empties the list and writes the empty list to the file, even if it was already empty.
        /// </summary>
        private IEnumerator ClearProvidersRoutine(ICoroutineExecution execution)
        {
            Registry.ProviderList.Clear();

            yield return Coroutine.Run(WriteProvidersFileRoutine, nameof(WriteProvidersFileRoutine));
        }

        /// <summary>
        /// The file object is built with no registry and filled by Read. A null result falls back
        /// to an empty registry, so Registry is not null after a refresh.
        /// </summary>
        private IEnumerator ReadProvidersFileRoutine(ICoroutineExecution execution)
        {
            LicenseProviderFile file = new LicenseProviderFile(null);

            yield return Coroutine.Run(file.Read, nameof(file.Read));

            Registry = file.Registry != null ? file.Registry : new LicenseProviderRegistry();
        }

        /// <summary>
        /// Writes the current Registry through a new LicenseProviderFile. Callers yield on it, so
        /// the add, edit, remove and clear routines end only once the write has finished.
        /// </summary>
        private IEnumerator WriteProvidersFileRoutine(ICoroutineExecution execution)
        {
            LicenseProviderFile file = new LicenseProviderFile(Registry);

            yield return Coroutine.Run(file.Write, nameof(file.Write));
        }

        #endregion

        #region construction

        /// <summary>
        /// Registers the registry property and seven commands as dialog features, each command
        /// bound to its public action, and then wires the registry change handler.
        /// </summary>
        public DialogLicenseProviders() : base()
        {
            Name = "License Providers";

            IPropertyEntity registryProperty = RegistryProperty = new PropertyEntity() { Caption = Format.Caption("Registry"), Value = new LicenseProviderRegistry() };
            AddFeature(registryProperty, -1);

            ICommand addDongle = AddDongleCommand = new Command() { Caption = Format.Caption("AddDongle"), Glyph = GlyphType.LicensingDongle, Action = AddDongle };
            AddFeature(addDongle, -1);
            ICommand addUplink = AddUplinkCommand = new Command() { Caption = Format.Caption("AddUplink"), Glyph = GlyphType.LicensingUplink, Action = AddUplink };
            AddFeature(addUplink, -1);
            ICommand refresh = RefreshCommand = new Command() { Caption = Format.Caption("Refresh"), Glyph = GlyphType.ItemUpdate, Action = Refresh };
            AddFeature(refresh, -1);
            ICommand edit = EditCommand = new Command() { Caption = Format.Caption("Edit"), Glyph = GlyphType.ItemEdit, Action = Edit };
            AddFeature(edit, -1);
            ICommand remove = RemoveCommand = new Command() { Caption = Format.Caption("Remove"), Glyph = GlyphType.ItemRemove, Action = Remove };
            AddFeature(remove, -1);
            ICommand clear = ClearCommand = new Command() { Caption = Format.Caption("Clear"), Glyph = GlyphType.ItemClear, Action = Clear };
            AddFeature(clear, -1);
            ICommand ok = OkCommand = new Command() { Caption = Format.Caption("Ok"), Glyph = GlyphType.DialogAccept, Action = Ok };
            AddFeature(ok, -1);

            // Created before the handler is attached, because HandleRegistryChanged calls
            // SubscribeProvider, which writes to this dictionary.
            HandlerLambdas = new Dictionary<ILicenseProviderInfo, ValueChangedHandler<Logical>>();

            // Attached after the initial registry is assigned, so that assignment does not run
            // HandleRegistryChanged.
            registryProperty.ValueChanged += HandleRegistryChanged;
        }

        #endregion
    }
}
