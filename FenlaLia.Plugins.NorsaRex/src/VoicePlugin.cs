/*
 * Exported through MEF as an IRadiumPlugin, this class connects a shared voice manager, the audio
 * manager, an overlay service and the host window. Initialize registers a protocol handler and two
 * focus commands, and Load starts the voice manager and subscribes to application-update, voice,
 * overlay and game-command events. Events arriving from those sources become named overlay events
 * through OverlayManager.TriggerEvent and host notifications through the LagunaVoice and
 * LagunaWindow Raise methods. Commands from overlay clients flow back the other way into the voice
 * and audio managers. Mute state lives in the voice manager's PlaybackMuted and in each user's
 * IsMuted, and ToggleMuteSound and ProcessMuted keep the two in step by calling each other.
 */
using Dratavo.Common;
using Dratavo.Common.Base;
using Dratavo.Common.Extensions;
using Dratavo.Hashing;
using Dratavo.Logging;
using Dratavo.Radium;
using Dratavo.Radium.Collections;
using Dratavo.Radium.Desktop.Models.Keybind;
using Dratavo.Radium.Localization;
using Dratavo.Radium.Overlay;
using Dratavo.Radium.Overlay.GameCommands;
using Dratavo.Radium.Overlay.Hooking;
using Dratavo.Radium.Overlay.Networking;
using Dratavo.Radium.Plugins;
using Dratavo.Radium.Settings;
using Dratavo.Radium.Utilities;
using Dratavo.Radium.Voice;
using Dratavo.Radium.Voice.Audio;
using NorsaRex;
using NorsaRex.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Reflection;
using LagunaVoice = Dratavo.Radium.Desktop.Laguna.Voice;
using LagunaWindow = Dratavo.Radium.Desktop.Laguna.Window;

namespace FenlaLia.Plugins.NorsaRex
{
    /// <summary>
    /// Plugin entry point that MEF discovers by its IRadiumPlugin export. Besides its own fields,
    /// it holds no state: connection, users, invite URL and mute flags are all read from
    /// VoiceManager.Instance and AudioManager.Instance each time they are needed.
    /// </summary>
    [Export(typeof(IRadiumPlugin))]
    public class VoicePlugin
    : IRadiumPlugin,
    IDisposable
    {
        /// <summary>
        /// Set to true by OnFocusCommand and never cleared inside this class.
        /// </summary>
        bool focusRequested;
        bool isInitialized;
        /// <summary>
        /// Guards Load, so a second Load call returns before subscribing any handler a second time.
        /// </summary>
        bool isLoaded;
        /// <summary>
        /// The plugin counts as busy exactly while the voice manager reports a connection, so this
        /// value is computed on each read rather than stored.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return VoiceManager.Instance.IsConnected;
            }
        }
        /// <summary>
        /// Opens the host settings page for the voice section; the second argument is passed as
        /// null.
        /// </summary>
        public static void ShowOptions()
        {
            PluginManager.Instance.ShowSettings(L.Settings_Voice, null);
        }
        /// <summary>
        /// Last non-null player seen in a game command. OnGameCommandReceived reuses it to stamp
        /// the automatch name and avatar, even on later commands that carry no player.
        /// </summary>
        PlayerData currentPlayer;
        public bool IsInitialized
        {
            get
            {
                return this.isInitialized;
            }
            set
            {
                this.isInitialized = value;
            }
        }
        /// <summary>
        /// The whole body sits in one try block, so a failure at any step is logged and
        /// IsInitialized stays false. The command registrations only happen if every earlier step
        /// succeeded.
        /// </summary>
        public void Initialize()
        {
            try
            {
                // The doubled braces in the format string escape to literal braces. With an action
                // name A, the result is A(0,"","{URL}"), where {URL} stays as text for the handler
                // to fill in.
                ProtocolHandler.Register(String.Empty, RadiumApp.ApplicationTitle, Assembly.GetEntryAssembly().Location, String.Format("{0}(0,\"{1}\",\"{{URL}}\")", TauntAction.ActionName, String.Empty));
                Logger.Debug(ResourceUtility.GetResourceString("Plugin_VoiceMessage", new Object[0]), null);
                VoiceSettings.Instance.Reload();
                // The voice-activation adjustment has its own try block, so an audio failure is
                // logged and initialization still continues to the command registrations.
                try
                {
                    // Only a level above 0.5 is rewritten to 0.03, and the host is told about the
                    // new level. Levels at or below 0.5 are left untouched.
                    if (AudioManager.Instance.VoiceActivationLevel > 0.5)
                    {
                        AudioManager.Instance.VoiceActivationLevel = 0.03f;
                        LagunaVoice.RaiseVoiceActivationLevelUpdated(0.03f, false);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, null, null);
                }
                // Both the boost-volume action and the focus action route to the same
                // OnFocusCommand handler.
                CommandProcessor.Register(BoostVolumeAction.ActionName, new Action<string, bool>(this.OnFocusCommand));
                CommandProcessor.Register(FocusAction.ActionName, new Action<string, bool>(this.OnFocusCommand));
                this.IsInitialized = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, null, null);
            }
        }
        /// <summary>
        /// Brings the host window forward and asks the host to join the call named by url. The bool
        /// argument is not read.
        /// </summary>
        void OnFocusCommand(string url, bool flag)
        {
            try
            {
                this.focusRequested = true;
                LagunaWindow.RaiseShowWindow();
                Logger.Info("Focus was activated", null);
                LagunaVoice.RaiseTryJoinCall(url);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, null, null);
            }
        }
        public bool IsLoaded
        {
            get
            {
                return this.isLoaded;
            }
            set
            {
                this.isLoaded = value;
            }
        }
        /// <summary>
        /// The early return makes Load idempotent. IsLoaded is set before the game-command
        /// subscription, so a throw from that subscription or from ProcessQueue still leaves the
        /// plugin marked loaded.
        /// </summary>
        public void Load()
        {
            if (this.IsLoaded)
            {
                return;
            }
            VoiceManager.Instance.Initialize();
            // Subscribed once here, outside AttachEvents, so DetachEvents never removes this
            // handler.
            PluginManager.Instance.ApplicationUpdate += new EventHandler(this.OnApplicationUpdate);
            this.AttachEvents();
            this.IsLoaded = true;
            GameCommandEventArgs<GameCommand>.Received += new EventHandler<GameCommandEventArgs<GameCommand>>(this.OnGameCommandReceived);
            // Called only after the Received handler is attached, so anything ProcessQueue
            // dispatches reaches OnGameCommandReceived.
            GameCommandEventArgs<GameCommand>.ProcessQueue();
        }
        /// <summary>
        /// Leave is called on every application update, whether or not a connection exists. The
        /// warning only records that a connection was still open when the event arrived.
        /// </summary>
        void OnApplicationUpdate(object sender, EventArgs e)
        {
            try
            {
                if (VoiceManager.Instance.IsConnected)
                {
                    Logger.Warn("Minimize to tray was activated but we should not have been connected...", null);
                }
                VoiceManager.Instance.Leave(VoiceManagerState.HandlingApplicationEvent);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, null, null);
            }
        }
        /// <summary>
        /// Applies one game command in a fixed order: player, display order, process game state,
        /// automatch, disconnect request, then group frames. Everything after the display order
        /// requires at least one watched process for the command's game.
        /// </summary>
        void OnGameCommandReceived(object sender, GameCommandEventArgs<GameCommand> e)
        {
            try
            {
                if (e.Command.Player != null)
                {
                    this.currentPlayer = e.Command.Player;
                    // The player is stored per game through GameBehaviorManager, indexed by the
                    // command's GameID.
                    GameBehaviorManager.Instance[e.GameID].SetPlayer(this.currentPlayer);
                    // The voice profile is refreshed only when connected to a call for this same
                    // game with a live client. A command for another game updates local state
                    // without touching the call.
                    if (VoiceManager.Instance.IsConnected && VoiceManager.Instance.GameID == e.GameID && VoiceManager.Instance.Client != null)
                    {
                        VoiceManager.Instance.Client.UpdateUser(null, this.currentPlayer.AvatarURL, this.currentPlayer.DisplayName, null);
                    }
                }
                // A null or empty display order sends no overlay event.
                if (e.Command.DisplayOrder != null && e.Command.DisplayOrder.Length != 0)
                {
                    OverlayManager.Instance.TriggerEvent("GameDisplayOrderChanged", e.Command.DisplayOrder, e.GameID, 0);
                }
                // Collects every watched process whose configuration matches the command's game; a
                // single game may have several.
                List<ProcessEventArgs> gameProcesses = 
                    (from p in ProcessManager.Instance.Watching
                    where p.Config.GameID == e.GameID
                    select p).ToList<ProcessEventArgs>();
                // With no matching process, the command's state, automatch, disconnect and
                // group-frame parts are all skipped, and only the warning is logged.
                if (!gameProcesses.Any<ProcessEventArgs>())
                {
                    Logger.Warn("Game command not set because game process was not running.", e);
                }
                else
                {
                    // The Menu state is neither copied onto the processes nor announced to the
                    // overlay; any other state is written to each matching process and then
                    // broadcast.
                    if (e.Command.GameState != GameStates.Menu)
                    {
                        foreach (ProcessEventArgs process in gameProcesses)
                        {
                            process.GameState = e.Command.GameState;
                        }
                        OverlayManager.Instance.TriggerEvent("GameStateChanged", e.Command.GameState.ToString(), e.GameID, 0);
                    }
                    // Stays 0 when the command has no automatch data, and that 0 is what the
                    // disconnect check later compares against.
                    long hash = 0L;
                    if (e.Command.Automatch != null)
                    {
                        AutomatchData automatchData = e.Command.Automatch;
                        Logger.Info("Automatch requested", new
                        {
                            e.GameID,
                            e.Path
                        });
                        // The session ID is hashed with MurmurHash2, and the hash keys
                        // Automatch.Lookup together with the game ID. The same hash is compared
                        // with the voice manager's AutoMatchSessionID further down.
                        hash = MurmurHash2.ComputeHash(automatchData.SessionID, false);
                        Automatch automatch = Automatch.Lookup(hash, e.GameID);
                        automatch.PlayerCount = automatchData.PlayerCount;
                        // Without a known player the automatch keeps whatever name and avatar it
                        // already had.
                        if (this.currentPlayer != null)
                        {
                            automatch.Name = this.currentPlayer.DisplayName;
                            automatch.Avatar = this.currentPlayer.AvatarURL;
                        }
                        automatch.Process(e.Command.GameState, 0);
                    }
                    if (e.Command.ShouldDisconnect)
                    {
                        Logger.Info("Should disconnect requested.", new
                        {
                            VoiceManager.Instance.SessionType,
                            VoiceManager.Instance.GameID,
                            VoiceManager.Instance.AutoMatchSessionID
                        });
                        // Hangs up only an automatch call for this game, and only if the command
                        // carries no automatch or names a different session. For example, if the
                        // current session hash is H1 and the command's session hashes to H2, the
                        // invite URL is cleared and the call ends; if it also hashes to H1, the
                        // call stays.
                        if (VoiceManager.Instance.IsAutoMatchForGame(e.GameID) && (e.Command.Automatch == null || VoiceManager.Instance.AutoMatchSessionID != hash))
                        {
                            // The invite URL is cleared before hangup, and overlays are told, so
                            // they stop offering a link to the session being left.
                            VoiceManager.Instance.SetInviteUrl(null, null);
                            OverlayManager.Instance.TriggerEvent("InviteUrlChanged", e.GameID, 0);
                            VoiceManager.Instance.Hangup(false);
                        }
                    }
                    if (e.Command.GroupFrame != null)
                    {
                        OverlayManager.Instance.TriggerEvent("GroupFramesChanged", e.Command.GroupFrame, e.GameID, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, null, null);
            }
        }
        /// <summary>
        /// Detaches first, so calling this again does not add duplicate subscriptions. Removing a
        /// freshly created delegate works because delegates with the same target and method compare
        /// equal.
        /// </summary>
        void AttachEvents()
        {
            this.DetachEvents();
            VoiceManager.Instance.JoinSessionStatusUpdate += new EventHandler<VoiceStatusEventArgs>(this.OnJoinSessionStatusUpdate);
            VoiceManager.Instance.Disconnected += new EventHandler<CEventArgs<VoiceManagerState>>(this.OnDisconnected);
            VoiceManager.Instance.Connected += new EventHandler(this.OnConnected);
            VoiceManager.Instance.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnVoiceManagerPropertyChanged);
            VoiceManager.Instance.OnMuteSpeaker += new EventHandler(this.OnMuteSpeaker);
            VoiceManager.Instance.OnMuteUser += new EventHandler<CEventArgs<VoiceUser, bool>>(this.OnMuteUser);
            VoiceManager.Instance.UserDisconnected += new EventHandler<UserDisconnectedEventArgs>(this.OnUserDisconnected);
            VoiceManager.Instance.OnUserThreshold += new EventHandler<CEventArgs<bool>>(this.OnUserThreshold);
            VoiceManager.Instance.Users.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.OnUsersCollectionChanged);
            // When the overlay service does not exist yet, only the voice-manager handlers are
            // attached.
            if (OverlayManager.Instance.Service != null)
            {
                OverlayManager.Instance.Service.OnConnect += new EventHandler<OverlayClientEventArgs>(this.OnOverlayClientConnect);
                OverlayManager.Instance.Service.OnCommand += new OnCommandEventHandler(this.OnOverlayCommand);
                OverlayManager.Instance.Service.OnUserCommand += new OnUserCommandEventHandler(this.OnOverlayUserCommand);
                OverlayManager.Instance.Service.OnAutoMatch += new OnAutoMatchHandler(this.OnAutoMatch);
                OverlayManager.Instance.Service.OnAutoMatchUserResponse += new OnAutoMatchUserResponseHandler(this.OnAutoMatchUserResponse);
            }
        }
        /// <summary>
        /// Only a true value does anything. The first binding of the active keybind with ID 1 is
        /// then sent to overlays as its native input string; with no such keybind or binding,
        /// nothing is sent.
        /// </summary>
        void OnUserThreshold(object sender, CEventArgs<bool> e)
        {
            if (e.Value)
            {
                LagunaKeybind lagunaKeybind = InputManager.Instance.ActiveKeybinds.FirstOrDefault((LagunaKeybind p) => p.KeybindID == 1);
                if (lagunaKeybind != null)
                {
                    LagunaInputEventConfig lagunaInputEventConfig = lagunaKeybind.Binding.FirstOrDefault<LagunaInputEventConfig>();
                    if (lagunaInputEventConfig != null)
                    {
                        OverlayManager.Instance.TriggerEvent("SpeakingActivationKeybindChanged", lagunaInputEventConfig.NativeInputString, 0, 0);
                    }
                }
            }
        }
        /// <summary>
        /// Value is the affected user and Value2 is passed through as ProcessMuted's userChoice
        /// flag.
        /// </summary>
        void OnMuteUser(object sender, CEventArgs<VoiceUser, bool> e)
        {
            try
            {
                VoicePlugin.ProcessMuted(e.Value, e.Value2);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, null, null);
            }
        }
        void OnUserDisconnected(object sender, UserDisconnectedEventArgs e)
        {
        }
        /// <summary>
        /// The speaker-mute event from the voice manager flips playback mute through the same path
        /// the overlay's ToggleDeafened command uses.
        /// </summary>
        void OnMuteSpeaker(object sender, EventArgs e)
        {
            try
            {
                VoicePlugin.ToggleMuteSound();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, null, null);
            }
        }
        /// <summary>
        /// Removing a handler that was never added is a no-op in C#, so this can run before the
        /// first AttachEvents.
        /// </summary>
        void DetachEvents()
        {
            VoiceManager.Instance.JoinSessionStatusUpdate -= new EventHandler<VoiceStatusEventArgs>(this.OnJoinSessionStatusUpdate);
            VoiceManager.Instance.Disconnected -= new EventHandler<CEventArgs<VoiceManagerState>>(this.OnDisconnected);
            VoiceManager.Instance.Connected -= new EventHandler(this.OnConnected);
            VoiceManager.Instance.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.OnVoiceManagerPropertyChanged);
            VoiceManager.Instance.UserDisconnected -= new EventHandler<UserDisconnectedEventArgs>(this.OnUserDisconnected);
            VoiceManager.Instance.OnUserThreshold -= new EventHandler<CEventArgs<bool>>(this.OnUserThreshold);
            VoiceManager.Instance.Users.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.OnUsersCollectionChanged);
            // Mirrors the null check in AttachEvents, so overlay handlers are only removed while
            // the service exists.
            if (OverlayManager.Instance.Service != null)
            {
                OverlayManager.Instance.Service.OnConnect -= new EventHandler<OverlayClientEventArgs>(this.OnOverlayClientConnect);
                OverlayManager.Instance.Service.OnCommand -= new OnCommandEventHandler(this.OnOverlayCommand);
                OverlayManager.Instance.Service.OnUserCommand -= new OnUserCommandEventHandler(this.OnOverlayUserCommand);
                OverlayManager.Instance.Service.OnAutoMatch -= new OnAutoMatchHandler(this.OnAutoMatch);
                OverlayManager.Instance.Service.OnAutoMatchUserResponse -= new OnAutoMatchUserResponseHandler(this.OnAutoMatchUserResponse);
            }
        }
        /// <summary>
        /// Of all voice-manager property changes, only InviteUrl reaches the overlays; a null URL
        /// is sent as an empty string.
        /// </summary>
        void OnVoiceManagerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "InviteUrl")
            {
                OverlayManager.Instance.TriggerEvent("InviteUrlChanged", VoiceManager.Instance.InviteUrl ?? "", 0, 0);
            }
        }
        /// <summary>
        /// Sends VoiceConnect with no user payload, the same form OnOverlayCommand uses to answer
        /// SendVoiceState while not connected.
        /// </summary>
        void OnDisconnected(object sender, CEventArgs<VoiceManagerState> e)
        {
            OverlayManager.Instance.TriggerEvent("VoiceConnect", 0, 0);
        }
        /// <summary>
        /// Pushes the connected state with session 0, then restores playback sound unless the voice
        /// manager flags the last disconnect as unexpected.
        /// </summary>
        void OnConnected(object sender, EventArgs e)
        {
            VoicePlugin.SendConnected(0);
            try
            {
                if (!VoicePlugin.LastDisconnectWasUnexpected)
                {
                    VoicePlugin.UnMuteSound();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, null, null);
            }
        }
        /// <summary>
        /// senderSessionID is passed as TriggerEvent's last argument for the connect and user-list
        /// events. OnConnected passes 0, while SendVoiceState passes the requesting overlay
        /// session. The ToggleMuteSound event always goes out with 0.
        /// </summary>
        static void SendConnected(int senderSessionID)
        {
            VoiceUser currentUser = VoiceManager.Instance.CurrentUser;
            // With no current user, nothing is sent at all, not even the user list.
            if (currentUser == null)
            {
                return;
            }
            VoiceUserEventData arg = VoicePlugin.ToVoiceUserEventData(currentUser);
            OverlayManager.Instance.TriggerEvent("VoiceConnect", arg, 0, senderSessionID);
            // Tells overlays that playback is muted, so a freshly connected overlay matches the
            // current deafened state.
            if (VoiceManager.Instance.PlaybackMuted)
            {
                OverlayManager.Instance.TriggerEvent("ToggleMuteSound", 0, 0);
            }
            VoiceUserEventData[] users = VoiceManager.Instance.Users.Select(VoicePlugin.ToVoiceUserEventData).ToArray<VoiceUserEventData>();
            OverlayManager.Instance.TriggerEvent("VoiceUsersChanged", users, 0, senderSessionID);
        }
        void OnJoinSessionStatusUpdate(object sender, VoiceStatusEventArgs e)
        {
            VoicePlugin.SendVoiceStatusEvents(e.Status);
        }
        /// <summary>
        /// The status enum is sent by its ToString name, so renaming an enum member changes the
        /// text overlays receive.
        /// </summary>
        static void SendVoiceStatusEvents(VoiceManagerStatus status)
        {
            OverlayManager.Instance.TriggerEvent("VoiceStatus", status.ToString(), 0, 0);
        }
        /// <summary>
        /// The work runs inside TaskEx.TryRun and reads the captured event args there. Changes are
        /// ignored unless the manager is InChannel.
        /// </summary>
        void OnUsersCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            TaskEx.TryRun(delegate
            {
                if (VoiceManager.Instance.State != VoiceManagerState.InChannel)
                {
                    return;
                }
                // A per-user property change arrives as ItemPropertyChangedEventArgs and is sent
                // as a single VoiceUserUpdated instead of a list refresh.
                ItemPropertyChangedEventArgs itemPropertyChangedEventArgs = e as ItemPropertyChangedEventArgs;
                if (itemPropertyChangedEventArgs != null)
                {
                    VoiceUserEventData arg = VoicePlugin.ToVoiceUserEventData(itemPropertyChangedEventArgs.Sender as VoiceUser);
                    OverlayManager.Instance.TriggerEvent("VoiceUserUpdated", arg, 0, 0);
                    return;
                }
                // A reset, or a change carrying neither old nor new items, resends the whole user
                // list. An empty list sends nothing.
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset || (e.OldItems == null && e.NewItems == null))
                {
                    VoiceUserEventData[] users = VoiceManager.Instance.Users.Select(VoicePlugin.ToVoiceUserEventData).ToArray<VoiceUserEventData>();
                    if (users.Length != 0)
                    {
                        OverlayManager.Instance.TriggerEvent("VoiceUsersChanged", users, 0, 0);
                        return;
                    }
                    return;
                }
                else
                {
                    // Departures are sent before arrivals. A replace therefore produces
                    // VoiceUserLeft for each old item followed by VoiceUserJoined for each new
                    // one.
                    if (e.OldItems != null && e.OldItems.Count > 0)
                    {
                        foreach (VoiceUser leftUser in e.OldItems.Cast<VoiceUser>())
                        {
                            VoiceUserEventData arg = VoicePlugin.ToVoiceUserEventData(leftUser);
                            OverlayManager.Instance.TriggerEvent("VoiceUserLeft", arg, 0, 0);
                        }
                    }
                    if (e.NewItems != null && e.NewItems.Count > 0)
                    {
                        foreach (VoiceUser joinedUser in e.NewItems.Cast<VoiceUser>())
                        {
                            VoiceUserEventData arg = VoicePlugin.ToVoiceUserEventData(joinedUser);
                            OverlayManager.Instance.TriggerEvent("VoiceUserJoined", arg, 0, 0);
                        }
                    }
                    return;
                }
            }, null, null);
        }
        /// <summary>
        /// A newly connected client gets the invite URL directly. When the event has no client, the
        /// URL is broadcast to every overlay; either way null becomes an empty string.
        /// </summary>
        void OnOverlayClientConnect(object sender, OverlayClientEventArgs e)
        {
            if (e.Client != null)
            {
                e.Client.TriggerStringEvent("InviteUrlChanged", VoiceManager.Instance.InviteUrl ?? "");
                return;
            }
            OverlayManager.Instance.TriggerEvent("InviteUrlChanged", VoiceManager.Instance.InviteUrl ?? "", 0, 0);
        }
        /// <summary>
        /// Dispatches one overlay command by name. handled starts true and is cleared by parse
        /// failures and unknown names, which then log a warning. An exception in any branch is
        /// logged with the same command and value text.
        /// </summary>
        void OnOverlayCommand(int sessionID, string command, string value)
        {
            try
            {
                bool handled = true;
                switch (command)
                {
                    case "SendVoiceState":
                        if (VoiceManager.Instance.IsConnected)
                        {
                            VoicePlugin.SendConnected(sessionID);
                        }
                        else
                        {
                            // Not connected: answers only the asking session with a VoiceConnect
                            // that has no user payload.
                            OverlayManager.Instance.TriggerEvent("VoiceConnect", 0, sessionID);
                        }
                        break;
                    case "ToggleDeafened":
                        VoicePlugin.ToggleMuteSound();
                        break;
                    case "StartAdHocCall":
                        int channelId;
                        // A non-numeric channel ID is reported as unhandled, and no call is
                        // started.
                        if (!int.TryParse(value, out channelId))
                        {
                            Logger.Warn("Unable to parse start ad hoc call channel id", null);
                            handled = false;
                        }
                        else
                        {
                            LagunaVoice.RaiseStartAdHocCall(channelId);
                        }
                        break;
                    case "JoinRouletteCall":
                        // An empty or missing clipboard URL does nothing, but the command still
                        // counts as handled.
                        string urlFromClipboard = VoiceManager.Instance.GetUrlFromClipboard();
                        Logger.Debug("GetUrlFromClipboard: " + urlFromClipboard, null);
                        if (!string.IsNullOrEmpty(urlFromClipboard))
                        {
                            OverlayManager.Instance.TriggerEvent("SetClipboardOnJoinRequest", urlFromClipboard, 0, 0);
                            Logger.Info("Requesting host app to join roulette call", null);
                            LagunaVoice.RaiseTryJoinCall(urlFromClipboard);
                        }
                        break;
                    case "JoinCall":
                        Logger.Info("Requesting host app to join call", null);
                        LagunaVoice.RaiseTryJoinCall(value);
                        break;
                    case "JoinInviteUrl":
                        Logger.Info("Requesting host app to join last call", null);
                        LagunaVoice.RaiseTryJoinCall(VoiceManager.Instance.InviteUrl);
                        break;
                    case "Hangup":
                        VoiceManager.Instance.Hangup(false);
                        break;
                    case "CopyInviteUrl":
                        // Without an invite URL, no copy is attempted and no CopyInviteUrlComplete
                        // event is sent.
                        if (VoiceManager.Instance.InviteUrl != null)
                        {
                            bool copied = VoicePlugin.CopyInviteUrl();
                            OverlayManager.Instance.TriggerEvent("CopyInviteUrlComplete", copied, 0, 0);
                        }
                        break;
                    case "GetInputDeviceVolume":
                        OverlayManager.Instance.TriggerEvent("InputDeviceVolumeChanged", AudioManager.Instance.RecordingVolumeLevel, 0, sessionID);
                        break;
                    case "SetInputDeviceVolumeRequest":
                        float recordingVolumeLevel;
                        // Parsing uses the invariant culture with NumberStyles.Float. So "0.75"
                        // parses to 0.75 on any system locale, while "0,75" fails and the command
                        // is logged as unhandled.
                        if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out recordingVolumeLevel))
                        {
                            Logger.Warn("Unable to convert SetInputDeviceVolumeRequest volume to float", null);
                            handled = false;
                        }
                        else
                        {
                            // The new level is applied to the audio manager first, then reported
                            // to the host.
                            AudioManager.Instance.RecordingVolumeLevel = recordingVolumeLevel;
                            LagunaVoice.RaiseInputDeviceVolumeUpdated(recordingVolumeLevel);
                        }
                        break;
                    case "GetOutputDeviceVolume":
                        OverlayManager.Instance.TriggerEvent("OutputDeviceVolumeChanged", AudioManager.Instance.PlaybackVolumeLevel, 0, sessionID);
                        break;
                    case "SetOutputDeviceVolumeRequest":
                        float playbackVolumeLevel;
                        // Parsed the same way as the input volume, with the invariant culture and
                        // NumberStyles.Float.
                        if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out playbackVolumeLevel))
                        {
                            Logger.Warn("Unable to convert SetInputDeviceVolumeRequest volume to float", null);
                            handled = false;
                        }
                        else
                        {
                            AudioManager.Instance.PlaybackVolumeLevel = playbackVolumeLevel;
                            LagunaVoice.RaiseOutputDeviceVolumeUpdated(playbackVolumeLevel);
                        }
                        break;
                    default:
                        // Remaining names are matched by StringHasher.ComputeStringHash. Two
                        // values forward the value to HandleVoiceEvent, with true or false
                        // respectively, and three are accepted without action. Any other value is
                        // unhandled.
                        switch (StringHasher.ComputeStringHash(command))
                        {
                            case 1146897766u:
                                VoiceManager.Instance.HandleVoiceEvent(value, true);
                                break;
                            case 2015943862u:
                                VoiceManager.Instance.HandleVoiceEvent(value, false);
                                break;
                            case 2470462187u:
                            case 163898376u:
                            case 2136832827u:
                                break;
                            default:
                                handled = false;
                                break;
                        }
                        break;
                }
                if (!handled)
                {
                    Logger.Warn(string.Concat(new object[]
                    {
                        "Unhandled command: '",
                        command,
                        "' -> ",
                        value
                    }), null);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, string.Concat(new object[]
                {
                    "Unhandled command: '",
                    command,
                    "' -> ",
                    value
                }), null);
            }
        }
        /// <summary>
        /// Per-user overlay command. It needs a voice connection and a user with the given ID in
        /// the current call; otherwise it logs a warning and returns without acting.
        /// </summary>
        void OnOverlayUserCommand(int sessionID, string command, int userID, string value)
        {
            try
            {
                if (!VoiceManager.Instance.IsConnected)
                {
                    Logger.Warn("Not connected to voice server... Unabled to perform voice command.", null);
                }
                else
                {
                    VoiceUser voiceUser = VoiceManager.Instance.Users.Find((VoiceUser u) => u.ID == userID);
                    if (voiceUser == null)
                    {
                        Logger.Warn("Unable to find user in current call... Unabled to perform voice command. ID: " + userID, null);
                    }
                    else
                    {
                        bool handled = true;
                        // Only ToggleMute and SetVolume are known; any other name falls through to
                        // the unhandled warning.
                        if (!(command == "ToggleMute"))
                        {
                            if (command == "SetVolume")
                            {
                                float volume;
                                // Uses the same invariant-culture parse as the device volume
                                // commands before setting the user's volume and notifying the
                                // host.
                                if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out volume))
                                {
                                    Logger.Warn("Unable to convert SetInputDeviceVolumeRequest volume to float", null);
                                    handled = false;
                                }
                                else
                                {
                                    voiceUser.Volume = volume;
                                    LagunaVoice.RaiseUserVoiceStateChanged(voiceUser);
                                }
                            }
                            else
                            {
                                handled = false;
                            }
                        }
                        else
                        {
                            // Toggling one's own mute is recorded as a user choice, so userChoice
                            // is true. Muting another user passes false.
                            if (VoiceManager.Instance.CurrentUser != null && VoiceManager.Instance.CurrentUser.ID == voiceUser.ID)
                            {
                                Logger.Info("Toggling mute for own user from command plugin server", null);
                                VoicePlugin.ProcessMuted(voiceUser, true);
                            }
                            else
                            {
                                Logger.Info("Toggling mute for opposite user from plugin server command", new { voiceUser.DisplayName });
                                VoicePlugin.ProcessMuted(voiceUser, false);
                            }
                        }
                        if (!handled)
                        {
                            Logger.Warn(string.Concat(new object[]
                            {
                                "Unhandled voice command: '",
                                command,
                                "' -> ",
                                userID,
                                "' -> ",
                                value
                            }), null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, string.Concat(new object[]
                {
                    "Unhandled voice command: '",
                    command,
                    "' -> ",
                    userID,
                    "' -> ",
                    value
                }), null);
            }
        }
        /// <summary>
        /// Returns ClipboardUtility.Copy's result, which OnOverlayCommand forwards to overlays as
        /// CopyInviteUrlComplete.
        /// </summary>
        public static bool CopyInviteUrl()
        {
            return ClipboardUtility.Copy(VoiceManager.Instance.InviteUrl);
        }
        /// <summary>
        /// An automatch announced by an overlay session is processed as if the game were in
        /// PlayLobby, with that session's ID passed to Process.
        /// </summary>
        void OnAutoMatch(int sessionID, AutoMatchArgs e)
        {
            Automatch automatch = Automatch.Lookup(e.Hash, e.GameID);
            automatch.PlayerCount = e.PlayerCount;
            automatch.Process(GameStates.PlayLobby, sessionID);
        }
        void OnAutoMatchUserResponse(int sessionID, long hash, AutoMatchResponseChoice choice)
        {
            try
            {
                // The automatch is looked up by hash with a game ID of 0, unlike
                // OnGameCommandReceived, which passes the command's game.
                Automatch automatch = Automatch.Lookup(hash, 0);
                // NoAction, and any value not listed, leave the automatch untouched.
                switch (choice)
                {
                case AutoMatchResponseChoice.AutoJoin:
                    automatch.Join(true);
                    break;
                case AutoMatchResponseChoice.Creator:
                    automatch.Create();
                    break;
                case AutoMatchResponseChoice.Cancel:
                    automatch.Cancel();
                    break;
                case AutoMatchResponseChoice.NoAction:
                    break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to complete response from open user response", null);
            }
        }
        /// <summary>
        /// Forwards the host's periodic tick straight to the voice manager.
        /// </summary>
        public void DoPeriodicTasks()
        {
            VoiceManager.Instance.DoPeriodicTasks();
        }
        /// <summary>
        /// Set by ProcessMuted to the user's new IsMuted value, but only when userChoice is true.
        /// </summary>
        static bool userMuteChoice;
        public static bool LastDisconnectWasUnexpected
        {
            get
            {
                return VoiceManager.Instance.LastDisconnectWasUnexpected;
            }
        }
        /// <summary>
        /// Only ever unmutes: when playback is not muted it returns without toggling.
        /// </summary>
        public static void UnMuteSound()
        {
            if (!VoiceManager.Instance.PlaybackMuted)
            {
                return;
            }
            VoicePlugin.ToggleMuteSound();
        }
        /// <summary>
        /// Flips playback mute and tells the host, then brings the current user's mic mute in line.
        /// Muting playback also mutes the user if needed; unmuting playback unmutes a muted user.
        /// For example, with playback unmuted and the user unmuted, a call sets PlaybackMuted true,
        /// ProcessMuted mutes the user, and overlays get ToggleMuteSound.
        /// </summary>
        public static void ToggleMuteSound()
        {
            VoiceManager.Instance.PlaybackMuted = !VoiceManager.Instance.PlaybackMuted;
            LagunaVoice.RaiseToggleMuteSound(VoiceManager.Instance.PlaybackMuted);
            // With no current user, only the host is told. No user state changes, and no overlay
            // event or log line is written.
            if (VoiceManager.Instance.CurrentUser == null)
            {
                return;
            }
            if (VoiceManager.Instance.PlaybackMuted)
            {
                if (!VoiceManager.Instance.CurrentUser.IsMuted)
                {
                    Logger.Info("ProcessMuted in ToggleMuteSound", null);
                    VoicePlugin.ProcessMuted(VoiceManager.Instance.CurrentUser, false);
                }
                OverlayManager.Instance.TriggerEvent("ToggleMuteSound", 0, 0);
            }
            else
            {
                if (VoiceManager.Instance.CurrentUser.IsMuted)
                {
                    Logger.Info("ProcessMuted in ToggleMuteSound", null);
                    // ProcessMuted unmutes the user here and calls UnMuteSound, but PlaybackMuted
                    // is already false, so that call returns and the two methods do not loop.
                    VoicePlugin.ProcessMuted(VoiceManager.Instance.CurrentUser, false);
                }
                OverlayManager.Instance.TriggerEvent("ToggleUnmuteSound", 0, 0);
            }
            Logger.Info("PlaybackMuted is now " + VoiceManager.Instance.PlaybackMuted.ToString(), null);
        }
        /// <summary>
        /// Flips the user's IsMuted. If this unmutes the current user, playback is unmuted too. For
        /// example, with playback and user both muted, the user becomes unmuted and UnMuteSound
        /// runs ToggleMuteSound, which clears PlaybackMuted and, since the user is already unmuted,
        /// does not call back. The host and overlays are then told of the user's new state.
        /// </summary>
        public static void ProcessMuted(VoiceUser user, bool userChoice = false)
        {
            try
            {
                user.IsMuted = !user.IsMuted;
                if (VoiceManager.Instance.CurrentUser == user && !user.IsMuted)
                {
                    VoicePlugin.UnMuteSound();
                }
                LagunaVoice.RaiseUserVoiceStateChanged(user);
                if (userChoice)
                {
                    VoicePlugin.userMuteChoice = user.IsMuted;
                }
                VoiceUserEventData arg = VoicePlugin.ToVoiceUserEventData(user);
                OverlayManager.Instance.TriggerEvent("VoiceUserUpdated", arg, 0, 0);
            }
            catch (Exception e)
            {
                // Any failure, including the null-reference exception a null user causes, is
                // logged as a warning rather than rethrown to event handlers.
                Logger.Warn(e, "Processing user muted failed with an exception", null);
            }
        }
        /// <summary>
        /// Copies the user's fields into the overlay payload, casting Volume to float. Every
        /// overlay user event goes through this method.
        /// </summary>
        static VoiceUserEventData ToVoiceUserEventData(VoiceUser user)
        {
            return new VoiceUserEventData
            {
                Id = user.ID,
                DisplayName = user.DisplayName,
                InGameName = user.InGameName,
                IsMuted = user.IsMuted,
                AvatarUrl = user.AvatarUrl,
                InGameRegion = user.InGameRegion,
                IsTalking = user.IsTalking,
                Volume = (float)user.Volume
            };
        }
        /// <summary>
        /// Each manager is disposed in its own try block, so a failure disposing the voice manager
        /// still lets the audio manager be disposed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                VoiceManager.Instance.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, null, null);
            }
            try
            {
                AudioManager.Instance.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, null, null);
            }
        }
    }
}
