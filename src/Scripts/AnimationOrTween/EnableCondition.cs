namespace AnimationOrTween
{
    /// <summary>
    /// Whether to continue playing the animation after reactivating the object.
    /// Can be useful if the animated object doesn't need to have a trigger.
    /// </summary>
    public enum EnableCondition
    {
        /// <summary>
        /// After reactivation, respect the state of the toggle and do nothing.
        /// </summary>
        DoNothing = 0,
        /// <summary>
        /// After reactivation, enable the animation and play while ignoring its state.
        /// </summary>
        EnableThenPlay = 1,
    }
}
