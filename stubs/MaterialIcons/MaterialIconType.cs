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
        ic_announcement,
        ic_battery_unknown,
        ic_block,
        ic_chat_bubble_outline,
        ic_contact_mail,
        ic_delete_forever,
        ic_dns,
        ic_file_download,
        ic_info_outline,
        ic_move_to_inbox,
        ic_power_settings_new,
        ic_print,
        ink_eye_outline,
        ink_laptop_view,
        local_florist,
        round_cancel,
        router,
        router_off,
        task_alt,
    }
}
