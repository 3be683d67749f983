namespace ZalneMex.CustomValues
{
    /// <summary>
    /// Curves computed by EasingFunctions. Linear must stay 0: frames leave the type unset and
    /// omit it from their XML when it is Linear. EaseLinear, None and Default are read as no
    /// easing too; EaseIn and EaseOut come from old "ease" attributes. Saved by name.
    /// </summary>
    public enum EasingTypes
    {
        Linear,
        EaseInQuad, EaseOutQuad, EaseInOutQuad,
        EaseInCubic, EaseOutCubic, EaseInOutCubic,
        EaseInQuart, EaseOutQuart, EaseInOutQuart,
        EaseInQuint, EaseOutQuint, EaseInOutQuint,
        EaseInSine, EaseOutSine, EaseInOutSine,
        EaseInExpo, EaseOutExpo, EaseInOutExpo,
        EaseInCirc, EaseOutCirc, EaseInOutCirc,
        EaseInElastic, EaseOutElastic, EaseInOutElastic,
        EaseInBack, EaseOutBack, EaseInOutBack,
        EaseInBounce, EaseOutBounce, EaseInOutBounce,
        EaseLinear, None, Default, EaseIn, EaseOut
    }
}
