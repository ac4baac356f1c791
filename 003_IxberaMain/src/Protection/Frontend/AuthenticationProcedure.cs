/*
 * Drives the license sign-in cycle as a chain of coroutines over one shared provider accessor:
 * Start launches MainRoutine, which picks a provider, opens a session on it and then polls that
 * session until the application stops. The accessor's Current provider and its Session are the
 * state every routine reads. Clearing Current sends the loop back to provider selection, while a
 * null Session sends it through the interrupted-session prompt. Reset and End act from outside by
 * ending the session, clearing Current and cancelling the stored task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Protection.Frontend
{
    public static class AuthenticationProcedure
    {
        /// <summary>
        /// Set by Start and read by every routine; Reset throws while it is still null.
        /// </summary>
        private static ILicenseProviderAccessor ProviderAccessor { get; set; }

        /// <summary>
        /// Handle of the running MainRoutine; Start checks it so a second loop is not launched.
        /// </summary>
        private static ITask Task { get; set; }

        /// <summary>
        /// Only a call made while Task is null stores the accessor and starts the loop; later calls
        /// are ignored, including any different accessor they pass.
        /// </summary>
        public static void Start(ILicenseProviderAccessor providerAccessor)
        {
            if (Task == null)
            {
                ProviderAccessor = providerAccessor;
                Task = Coroutine.Run(MainRoutine, "MainRoutine");
            }
        }

        public static void Reset()
        {
            if (ProviderAccessor == null)
            {
                throw new InvalidOperationException("Unable to reset the authentication procedure before initialization.");
            }

            if (ProviderAccessor.Current != null)
            {
                ProviderAccessor.Current.EndSession();
            }

            // Clearing Current makes the new MainRoutine begin with provider selection instead of
            // reusing the old provider.
            ProviderAccessor.Current = null;

            if (Task != null)
            {
                // The old loop is cancelled before the replacement starts, so it stops driving
                // Current.
                Task.Cancel();
            }

            Task = Coroutine.Run(MainRoutine, "MainRoutine");
        }

        /// <summary>
        /// Task keeps its cancelled value here, so a later Start stays a no-op; only Reset launches
        /// a new MainRoutine afterwards.
        /// </summary>
        public static void End()
        {
            if (Task != null)
            {
                Task.Cancel();
            }

            if (ProviderAccessor != null)
            {
                if (ProviderAccessor.Current != null)
                {
                    ProviderAccessor.Current.EndSession();
                }

                ProviderAccessor.Current = null;
            }
        }

        /// <summary>
        /// Returns to the main menu when no project data is loaded, otherwise to the editor page.
        /// </summary>
        private static void UnlockUserInterface()
        {
            if (Application.Instance.ProjectManager.CurrentData == null)
            {
                Application.Instance.UserInterface.ShowMainMenu();
            }
            else
            {
                Application.Instance.UserInterface.ShowEditorPage();
            }
        }

        private static IEnumerator MainRoutine(ICoroutineExecution execution)
        {
            while (Application.Instance.Running)
            {
                // Nested routines are yielded one after another, so session begin runs only after
                // the selection dialogs have finished.
                if (ProviderAccessor.Current == null)
                {
                    yield return Coroutine.Run(ProviderSelectionRoutine, "ProviderSelectionRoutine");
                    // If selection left Current null, SessionBeginRoutine exits at once and the
                    // next pass selects again.
                    yield return Coroutine.Run(SessionBeginRoutine, "SessionBeginRoutine");
                }
                else
                {
                    if (ProviderAccessor.Current.Session == null)
                    {
                        yield return Coroutine.Run(SessionLostRoutine, "SessionLostRoutine");
                        yield return Coroutine.Run(SessionBeginRoutine, "SessionBeginRoutine");
                    }
                    else
                    {
                        // While a session exists the loop waits through Coroutine.Wait(50000) and
                        // then runs UpdateSession through Parallel.Run; if Session is null on the
                        // next pass, the lost-session branch runs.
                        yield return Coroutine.Wait(50000);
                        yield return Parallel.Run(SessionCheckProcedure);
                    }
                }
            }

            // Reached once Application.Instance.Running turns false, so the session is ended on
            // shutdown.
            if (ProviderAccessor.Current != null)
            {
                ProviderAccessor.Current.EndSession();
            }
        }

        private static IEnumerator ProviderSelectionRoutine(ICoroutineExecution execution)
        {
            Application.Instance.UserInterface.ShowLoginPage();

            DialogLicenseProviders dialog = new DialogLicenseProviders();
            yield return dialog.Begin();
            
            // SelectedProvider is stored even when null; the is-pattern below is then false and no
            // dongle dialog opens.
            ProviderAccessor.Current = dialog.SelectedProvider;

            yield return Coroutine.Wait(500);

            // Dongle providers get an extra dialog before the session begins.
            if (ProviderAccessor.Current is ILicenseDongle dongle)
            {
                DialogDongle dialogDongle = new DialogDongle(dongle);
                yield return dialogDongle.Begin();
            }
        }

        private static IEnumerator SessionBeginRoutine(ICoroutineExecution execution)
        {
            // Repeats only when the user asks to retry the same provider; every other outcome
            // leaves through yield break.
            while (Application.Instance.Running)
            {
                if (ProviderAccessor.Current == null)
                {
                    yield break;
                }
                else
                {
                    DialogStatus dialogStatus = new DialogStatus();
                    dialogStatus.Message = "Beginning license provider session...";
                    dialogStatus.Open();

                    yield return Coroutine.Wait(500);
                    // BeginSession runs through Parallel.Run between two short waits while the
                    // status dialog stays open.
                    yield return Parallel.Run(() => ProviderAccessor.Current.BeginSession());
                    yield return Coroutine.Wait(500);

                    dialogStatus.Close();

                    // Unavailability clears Current, so MainRoutine goes back to provider
                    // selection after the failure dialog.
                    if (ProviderAccessor.Current.CheckAvailability() == false)
                    {
                        DialogFailure dialogFailure = new DialogFailure("The license provider is not available.");
                        yield return dialogFailure.Begin();

                        ProviderAccessor.Current = null;
                        yield break;
                    }
                    else
                    {
                        if (ProviderAccessor.Current.Session == null)
                        {
                            DialogQuestion dialogQuestion = new DialogQuestion("Unable to start a session.\nDo you want to retry using the same license provider?", QuestionPhrasingType.YesNo);
                            yield return dialogQuestion.Begin();

                            // Yes keeps Current and loops to try BeginSession again; No clears
                            // Current for a new selection.
                            if (dialogQuestion.Choice == false)
                            {
                                ProviderAccessor.Current = null;
                                yield break;
                            }
                        }
                        else
                        {
                            UnlockUserInterface();
                            yield break;
                        }
                    }
                }
            }
        }
 
        private static IEnumerator SessionLostRoutine(ICoroutineExecution execution)
        {
            Application.Instance.UserInterface.ShowLoginPage();

            DialogQuestion dialogQuestion = new DialogQuestion("The license provider session has been interrupted.\nDo you want to change the license provider?", QuestionPhrasingType.YesNo);
            yield return dialogQuestion.Begin();

            // Yes clears Current so the main loop selects a new provider; No keeps it, and the
            // following SessionBeginRoutine retries the same one.
            if (dialogQuestion.Choice == true)
            {
                ProviderAccessor.Current = null;
            }

            yield return Coroutine.Wait(500);
        }

        /// <summary>
        /// Started only from the branch of MainRoutine where Current and its Session were set
        /// before the wait.
        /// </summary>
        private static void SessionCheckProcedure(IParallelExecution execution)
        {
            ProviderAccessor.Current.UpdateSession();
        }
    }
}
