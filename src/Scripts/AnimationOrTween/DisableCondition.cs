namespace AnimationOrTween
{
    /// <summary>
    /// Condition under which a disable action will be performed.
    /// </summary>
    public enum DisableCondition
    {
        /// <summary>
        /// Do not disable the object.
        /// </summary>
        DoNotDisable = 0,
        /// <summary>
        /// Disable if the forward animation will be played.
        /// </summary>
        DisableAfterForward = 1,
        /// <summary>
        /// Disable when playing the reverse animation via a trigger.
        /// </summary>
        DisableAfterReverse = -1,
    }
}
