// Stand-in for the MaterialIcons icon library (not served by any registry here):
// the icon names that this project's code and configurations use.
namespace MaterialIcons
{
    public enum MaterialIconType
    {
        alarm,
        check,
        checkmark,
        error_outline,
        ink_eye_outline,
        ink_laptop_view,
        local_florist,
        round_cancel,
        router,
        router_off,
        task_alt,
    }
}
