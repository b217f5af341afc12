public partial class BattleArena {
    // The effect started last, and the lasting one that a timed effect hands back to.
    private EffectEvent playingEffect;
    private EffectEvent currentMainEvent;

    public partial class ArenaEffect {
        public EffectEvent Event;
    }
}
