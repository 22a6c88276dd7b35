namespace App.Scene.Battle.UI
{
    /// <summary>
    /// Used to display Battle UI values.
    /// </summary>
    [System.Serializable]
    public sealed class BattleUIValues
    {
        /// <summary>
        /// Player current life.
        /// </summary>
        public int currentLifePlayer;
        /// <summary>
        /// Player max life.
        /// </summary>
        public int maxLifePlayer;
        /// <summary>
        /// Show boss life bar.
        /// </summary>
        public bool showBossBar;
        /// <summary>
        /// Boss max life.
        /// </summary>
        public int maxLifeBoss;
        /// <summary>
        /// Turns until boss attack.
        /// </summary>
        public int turnsAttackBoss;

        /// <summary>
        /// The boss values default to 0 for battles where showBossBar is false.
        /// </summary>
        public BattleUIValues( int currentLifePlayer, int maxLifePlayer, bool showBossBar, int maxLifeBoss = 0, int turnsAttackBoss = 0 )
        {
            this.currentLifePlayer = currentLifePlayer;
            this.maxLifePlayer = maxLifePlayer;
            this.showBossBar = showBossBar;
            this.maxLifeBoss = maxLifeBoss;
            this.turnsAttackBoss = turnsAttackBoss;
        }
    }
}
