/*
 * Declares plain enumerations for localisation, VL bank types, VL speakers, character and AI
 * message keys, and footstep types. Each member's integer value is its position counting from
 * zero, so reordering or inserting members changes the numbers of every member after it.
 */
namespace MELRONIA
{ 
    /// <summary>
    /// UNDEFINED is 0, so an unset LOCALISATION field reads as UNDEFINED, not as a language.
    /// </summary>
    public enum LOCALISATION
    {
        UNDEFINED,
        NATIVE,
        FR,
        EN,
        ES,

    }


    public enum VL_BANK_TYPE
    {
        AI,
        CHARACTERS
    }
    /// <summary>
    /// AI and CHARACTERS also appear in VL_BANK_TYPE but with other values: AI is 6 here and 0
    /// there, so casting between the two enums by number does not keep the name.
    /// </summary>
    public enum VL_SPEAKER
    {
        FOSTER,
        RYAN,
        HAILEY,
        JONAS,
        LEO,
        AKIKO,
        AI,
        CHARACTERS

    }

    public enum CHAR_KEYS
    {
        /// <summary>
        /// RETURN_ERROR is 0, the default value of any CHAR_KEYS variable.
        /// </summary>
        RETURN_ERROR,

        GOING,
        DOING,
        CANTGO,
        CANTDO,

        VITAL_HUNGRY,
        VITAL_TIRED,
        VITAL_OXYGEN,

        VITAL_CRITICAL_HUNGRY,
        VITAL_CRITICAL_TIRED,
        VITAL_CRITICAL_OXYGEN,

        SLEEP_ON_THE_GROUND,
        SLEEP_IN_BED,

        WAKEUP_MORE_50,
        WAKEUP_LESS_50,
        WAKEUP_A_CREWMEMBER,


        GET_LOOT_END,

        SPAM_CLICK,

        CREWMEMBER_JUST_DIED,

        EMERGENCY_MODE_ON,
        EMERGENCY_MODE_OFF,

        DISASTER_REACTION,

        LONG_ACTION,

        IDLE,
        SCREAM,


        // story

        VALIDATION_ACTION_0,
        VALIDATION_ACTION_1AND2,
        VALIDATION_ACTION_3AND4,
        VALIDATION_ACTION_5,

        MORAL_ORDER_REFUSED,
        MORAL_TASK_STOPPED,
        MORAL_PROSTRATE_POSE

    }

    public enum AI_KEYS
    {
        RETURN_ERROR,

        HUD_NOTIFICATION_ALERT,
        HUD_NOTIFICATION_SEISMIC_ALERT,
        HUD_NOTIFICATION_ELECTROMAGNETIC_ALERT,
        HUD_NOTIFICATION_URGENT,
        HUD_NOTIFICATION_BREACH,
        HUD_NOTIFICATION_MACHINE_PROBLEM,
        HUD_NOTIFICATION_MAGGIE_NEED_REPAIR,

        EVENT_BOX_EXPLORATION_RYAN,
        EVENT_BOX_EXPLORATION_FOSTER,
        EVENT_BOX_EXPLORATION_HAILEY,
        
        EVENT_BOX_GUIDELINES_SPACIALSHUTTLE_PIECE,
        EVENT_BOX_GUIDELINES_INTRO,
        EVENT_BOX_SURPRISES,

        TUTO_VALIDATION_OBJECTIVE_REACH_STATION,
        TUTO_VALIDATION_OBJECTIVE_STATION_TAKECARE,
        TUTO_VALIDATION_OBJECTIVE_COLLECT_RESSOURCES,
        TUTO_VALIDATION_OBJECTIVE_ASSEMBLE_CONNECTOR,
        TUTO_VALIDATION_OBJECTIVE_ASSEMBLE_DRILLING_PLATFORM,
        TUTO_VALIDATION_OBJECTIVE_INSTALL_RARE_EARTH_WELL,
        TUTO_VALIDATION_OBJECTIVE_INSTALL_CARBON_WELL,
        TUTO_VALIDATION_OBJECTIVE_ASSEMBLE_REFINERY,
        TUTO_VALIDATION_OBJECTIVE_INSTALL_REFLOW_FURNACE,
        TUTO_VALIDATION_OBJECTIVE_INSTALL_CARBON_NANOTUBER,

        TWITCH_CHAT_REVENGE_DISCLAIMER,
        TWITCH_5MIN_LEFT,
        TWITCH_1MIN_LEFT,
        /// <summary>
        /// NONE is 27, after 26 other keys, so the default AI_KEYS value is RETURN_ERROR at 0, not
        /// NONE.
        /// </summary>
        NONE

    }

    public enum FOOTSTEPS_TYPE
    {
        BASE,
        IO_GROUND,
        IO_GROUND_GRAVEL,
        METAL,
        METAL_LADDER,
        METAL_STAIRS,
        PLASTIC,
        LIQUID,
        CONTINUE,
        IS_NULL,
        /// <summary>
        /// BASE_INSIDE_STATION is last at 10, after CONTINUE at 8 and IS_NULL at 9.
        /// </summary>
        BASE_INSIDE_STATION
    }

}
