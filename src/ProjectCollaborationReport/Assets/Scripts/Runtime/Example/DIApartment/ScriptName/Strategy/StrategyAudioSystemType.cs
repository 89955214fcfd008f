/// <summary>
/// Offers one action, PlaySoundInGroup, whose parameters are Group, Sound, Fade and FadeTime in
/// that order; it defines no conditions.
/// </summary>
class StrategyAudioSystemType : StrategyType {
    public StrategyAudioSystemType(string Name) : base(Name) {

    }

    protected override void createActiveOperations() {
        ActionShower AS = null;
        AS = ActionShower.CreateActionShower("PlaySoundInGroup", PlaySoundInGroup);
        AS.AddParam("Group", "Sound");
        AS.AddParam("Sound", string.Empty);
        AS.AddParam("Fade", "false");
        AS.AddParam("FadeTime", "2");
        this.ASs.Add(AS);
    }

    protected override void createCheckOperations() {

    }

    /// <summary>
    /// Fade and FadeTime go through bool.Parse and float.Parse, so unparsable text throws; true
    /// means the audio manager returned a non-null result.
    /// </summary>
    public bool PlaySoundInGroup(MiniGame mg, string[] Parameters) {
        return (GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(
            Parameters[0],
            Parameters[1],
            bool.Parse(Parameters[2]),
            float.Parse(Parameters[3])) != null);
    }
}
