/*
 * Holds one shared instance with the overlay's session settings and tracks the game state.
 * ChangeGameState ignores a state equal to the current one, and logs each new state. It sends each
 * new state to the overlay client as a "GameStateChange" command.
 */
namespace Dratavo.Overlay
{
    using System.IO;

    public class CompanionManager
    {
        private static readonly CompanionManager instance = new CompanionManager();

        private Dratavo.Radium.Overlay.GameStates currentGameState;

        public static CompanionManager Instance { get { return instance; } }

        public bool IsGameLoaded { get; private set; }

        public bool ViewIsReady { get; set; }

        public string GameID { get; set; }

        public string GameLocation { get; set; }

        public string ApplicationPath { get; set; }

        /// <summary>
        /// The path is rebuilt on every read, under the user's roaming application data folder.
        /// </summary>
        public string DataPath { get { return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "DratavoStudio", "Overlay"); } }

        public bool ScreenshotRequestPending { get; set; }

        public void ChangeGameState(Dratavo.Radium.Overlay.GameStates gameState)
        {
            if (this.currentGameState == gameState)
                return;

            this.currentGameState = gameState;
            Logging.Logger.Info("Game state changed to " + gameState);

            // Nothing here sets IsGameLoaded back to false, so it stays true once IN_GAME has been
            // reached.
            if (this.currentGameState == Dratavo.Radium.Overlay.GameStates.IN_GAME)
                IsGameLoaded = true;

            Networking.OverlayClient.Instance.SendCommand("GameStateChange", gameState.ToString());
        }
    }
}
