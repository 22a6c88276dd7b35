/*
 * Declares an int-backed enum of keys, grouped into nested #region blocks. Each member takes the
 * value one above the member before it, starting from empty at 0. Blank lines and #region markers
 * never affect that count, and friend_menu_list is the only member given an explicit value. The
 * trailing = N comments record checkpoint values, and these match the counting. Because a value
 * depends on position, inserting, deleting or moving a member changes the number of every member
 * after it, up to friend_menu_list.
 */
namespace App.Localize
{
    public enum LocalizationKey
    {
        /// <summary>
        /// empty holds 0, so default(LocalizationKey) and any enum field never assigned read as
        /// empty rather than as a real key.
        /// </summary>
        empty, // = 0

        #region Common
        /// <summary>
        /// Counting starts here: btn_yes is 1 and each following member adds one, so btn_close is 6
        /// and btn_leaving is 15.
        /// </summary>
        btn_yes,
        btn_no,
        btn_later,
        btn_ok,
        btn_cancel,
        btn_close,

        /// <summary>
        /// The blank line above does not advance the count; btn_character_sort is 7, right after
        /// btn_close at 6.
        /// </summary>
        btn_character_sort,
        btn_select,
        btn_retry,
        btn_skip,
        btn_back,

        btn_to_shop,
        btn_clear,
        btn_entry,
        btn_leaving,

        /// <summary>
        /// btn_open_line is 16, which is why btn_go on the next member comes out at 17.
        /// </summary>
        btn_open_line,

        btn_go, // = 17
        /// <summary>
        /// After btn_go at 17, btn_decision is 18, btn_search_again 19 and btn_event_info 20.
        /// </summary>
        btn_decision,
        btn_search_again,
        btn_event_info,


        /// <summary>
        /// The two blank lines above are skipped by the counter: prefix_after is 21, which puts
        /// suffix_day at 22 and suffix_seconds at 25.
        /// </summary>
        prefix_after,

        suffix_day,
        suffix_hour,
        suffix_minutes,
        suffix_seconds, // = 25;

        /// <summary>
        /// before_change is 26 and after_change 27; the same one-step counting runs on to app_name
        /// at 56.
        /// </summary>
        before_change,
        after_change,

        over,
        within,

        ago,

        add,
        purchase,

        detail,
        unlimited,

        normal,
        limited_time,

        backup,
        contact,
        terms_of_use,
        privacy_policy,
        regulations,
        copyright,
        credit,
        purchase_log,
        app_top,
        official_site,
        official_twitter,
        code_input,

        accept,
        not_accept,

        tap_to_screen,
        character_filter,

        copy,
        help,

        character_guide,

        /// <summary>
        /// app_name is 56; the #endregion and #region lines that follow reset nothing, so the
        /// character entries resume at 57.
        /// </summary>
        app_name,

        #endregion

        #region Character

        /// <summary>
        /// character_status_display_number is 57; the five _short variants come after the full stat
        /// names and take 65 to 69.
        /// </summary>
        character_status_display_number,
        character_status_level,
        character_status_hitpoint,
        character_status_physics_attack,
        character_status_magic_attack,
        character_status_physics_defence,
        character_status_magic_defence,
        character_status_locomotion,
        character_status_physics_attack_short,
        character_status_magic_attack_short,
        character_status_physics_defence_short,
        character_status_magic_defence_short,
        character_status_locomotion_short,

        /// <summary>
        /// The five role keys run from character_role_tank at 70 to character_role_healer at 74.
        /// </summary>
        character_role_tank,
        character_role_physical_attacker,
        character_role_magical_attacker,
        character_role_assist,
        character_role_healer,

        character_battle_skill,
        character_special_skill,
        character_combo_skill,
        character_ability,
        character_potential,

        character_weapon,
        character_level_max,

        /// <summary>
        /// deck_member_type_leader is 82, sub1 83 and sub2 84, so the three slots are consecutive
        /// values.
        /// </summary>
        deck_member_type_leader,
        deck_member_type_sub1,
        deck_member_type_sub2,

        character_select_count,
        character_possession,

        #endregion

        /// <summary>
        /// These four category keys sit outside any region yet still count in order:
        /// item_category_proof is 87 and item_category_book 90.
        /// </summary>
        item_category_proof,
        item_category_crystal,
        item_category_jewel,
        item_category_book,

        #region MedalType

        /// <summary>
        /// bronze is 91, silver 92, gold 93 and use_times 94.
        /// </summary>
        bronze,
        silver,
        gold,
        use_times,

        #endregion

        /// <summary>
        /// mission is 95; total_hit_point, five lines down, reaches 100.
        /// </summary>
        mission,
        stamina,
        current_stamina,
        use_stamina,
        in_deck,
        total_hit_point,
        support_character,
        sub_mission_info,

        medal_possession,
        possession,
        default_item_unit,
        medal_unit,

        friend_point_unit,
        leverage_unit,
        last_login,

        friend,
        not_friend,

        user_rank,
        expand,

        /// <summary>
        /// reward is 114, and the four reward variants below take 115 to 118.
        /// </summary>
        reward,
        clear_reward,
        sub_mission_reward,
        first_clear_reward,
        multi_reward,

        /// <summary>
        /// max_character is 119 and max_friend 120, leading to compare_detail at 121.
        /// </summary>
        max_character,
        max_friend,

        compare_detail, // = 121;

        wait_turn,

        /// <summary>
        /// friend_num is 123; the social and profile keys below count up to user_id at 131.
        /// </summary>
        friend_num,
        friend_request,
        friend_requested,
        present,
        news,

        continous_login_bonus,

        user_name,
        user_comment,
        user_id,

        /// <summary>
        /// charge_stone is 132, free_stone 133 and use_free_stone 134, ending with use_charge_stone
        /// at 135.
        /// </summary>
        charge_stone,
        free_stone,
        use_free_stone,
        use_charge_stone, // = 135

        #region Message

        #region Warning

        message_rarity_warning_synthesis,   // = 136
        message_rarity_warning_sell,
        message_rarity_warning_short, // = 138

        #endregion
        #endregion

        #region Sprite

        /// <summary>
        /// Two closing region markers and one opening marker sit above, yet this entry still
        /// follows message_rarity_warning_short directly.
        /// </summary>
        sprite_footer_back_icon_disable, // = 139
        sprite_footer_back_icon_enable,
        sprite_footer_btn_bg_on,
        sprite_footer_btn_bg_off,

        #endregion

        #region Popup

        popup_title_confirm, // = 143;

        /// <summary>
        /// popup_title_maintenance is 144; the popup block counts on from popup_title_confirm
        /// without gaps.
        /// </summary>
        popup_title_maintenance,
        popup_message_maintenance,

        popup_title_confirm_cache_delete,
        popup_message_confirm_cache_delete,

        /// <summary>
        /// popup_message_confirm_return_battle is 148, with popup_title_warning at 149.
        /// </summary>
        popup_message_confirm_return_battle,
        
        popup_title_warning,
        popup_title_notice,
        popup_title_api_error,

        /// <summary>
        /// The three API message keys take 152, 153 and 154.
        /// </summary>
        popup_message_api_error,
        popup_message_api_timeout,
        popup_message_api_server_error,

        popup_message_need_resource_update,

        popup_title_network_unconnected,
        popup_message_network_unconnected,
        popup_message_terms_of_use_network_unconnected,

        popup_title_download_failed,
        popup_message_download_failed,

        popup_title_confirm_change,
        /// <summary>
        /// popup_message_confirm_potencial is 162 and popup_message_confirm_change 164.
        /// </summary>
        popup_message_confirm_potencial,
        popup_message_confirm_change_role_overwrite,
        popup_message_confirm_change,

        popup_missing_charge_stone_title,
        popup_message_lead_to_shop,
        popup_btn_lead_to_shop,

        /// <summary>
        /// The five stamina-recovery keys take 168 to 172, which puts
        /// popup_title_not_enough_stamina at 173.
        /// </summary>
        popup_stamina_recovery_title,
        popup_stamina_recovery_description,
        popup_stamina_recovery_btn_cost_type_select,
        popup_stamina_recovery_confirm,
        popup_stamina_recovery_btn_submit,

        popup_title_not_enough_stamina, // = 173
        popup_message_not_enough_stamina,
        popup_message_not_enough_max_stamina, // = 175

        popup_expand_character_box_title, // = 176
        popup_expand_character_box_description,
        popup_expand_friend_box_title,
        popup_expand_friend_box_description,
        popup_expand_character_box_btn_cost_type_select,
        popup_expand_character_box_confirm, // = 181
        popup_expand_friend_box_confirm, // = 182
        popup_expand_character_box_btn_submit, // = 183

        /// <summary>
        /// popup_battle_continue_btn_cost_type_select is 184 and popup_battle_continue_confirm 185.
        /// </summary>
        popup_battle_continue_btn_cost_type_select,
        popup_battle_continue_confirm,

        popup_title_deck_member_count_not_enough, // = 186
        popup_message_deck_member_count_not_enough,

        popup_title_support_character_not_set, // = 188
        popup_message_support_character_not_set, // = 189

        popup_title_max_character,
        popup_message_max_character, //191

        /// <summary>
        /// popup_message_quest_time_end is 192.
        /// </summary>
        popup_message_quest_time_end,

        popup_title_not_enough_charge_stone,
        popup_message_require_charge_stone_num,

        popup_title_caution,
        popup_message_backup_back_alert,

        popup_title_rankup,

        popup_message_confirm_friend_request,
        popup_title_friend_request_complete,
        popup_message_friend_request_complete,

        popup_title_latest,

        popup_message_terms_of_use,

        popup_continue_title,
        popup_tutorial_continue_message,

        /// <summary>
        /// popup_message_need_app_update is 205 and popup_need_app_update_btn 206.
        /// </summary>
        popup_message_need_app_update,
        popup_need_app_update_btn,

        popup_message_payment_api_error,

        popup_title_missing_storage_capacity_required,
        popup_message_missing_storage_capacity_required,

        popup_webview_open_control_label, // = 210

        popup_title_event_item_result, // = 211
        popup_title_event_point_result,

        popup_title_confirm_buy,

        /// <summary>
        /// The seven goodbye keys run from 214 to 220.
        /// </summary>
        popup_title_goodbye,
        popup_message_goodbye,
        popup_message_goodbye_subtitle_user_detail,
        popup_message_goodbye_label_for_user_name,
        popup_message_goodbye_label_for_user_id,
        popup_message_goodbye_label_for_charge_stone,
        popup_button_title_goodbye, // = 220

        #region Dialog

        /// <summary>
        /// The Dialog region is nested inside Popup but still continues its count; these dialog
        /// keys run from 221 to 233.
        /// </summary>
        dialog_stamina_recovery_success, // = 221
        dialog_stamina_recovery_warning,

        dialog_expand_character_box_success,
        dialog_expand_character_box_warning,

        dialog_expand_friend_box_success,
        dialog_expand_friend_box_warning,

        dialog_message_clipboard_copy,
        dialog_message_terms_of_use,

        dialog_message_login_failed,
        dialog_message_registration_failed,

        dialog_message_warning_user_name_empty,
        dialog_message_warning_comment_empty,
        dialog_message_warning_length_limit_over,

        #endregion

        #endregion

        #region Loading
        /// <summary>
        /// loading_message_downloading is 234 and loading_message_game_data 235, just before
        /// title_purchase_notice_message at 236.
        /// </summary>
        loading_message_downloading,
        loading_message_game_data,
        #endregion

        #region Title
        title_purchase_notice_message, // 236
        title_tap_to_start,
        title_game_title,

        title_button_cache_delete,
        title_button_store,
        title_button_restore,

        title_user_name_input_message, // = 242
        #endregion

        #region Download
        /// <summary>
        /// download_message_downloading is 243 and download_message_attention 244.
        /// </summary>
        download_message_downloading,
        download_message_attention,
        #endregion

        #region Home

        /// <summary>
        /// home_guerrilla_in_sessionm is 245; the two gacha keys below are 246 and 247.
        /// </summary>
        home_guerrilla_in_sessionm,

        home_gacha_premium,
        home_gacha_friend,

        #endregion

        #region Quest

        /// <summary>
        /// quest_select_title is 248, so the two detail popup keys are 249 and 250.
        /// </summary>
        quest_select_title,

        quest_select_detail_popup_title,
        quest_select_detail_popup_get_character_title,

        quest_boost_catch_exp,    //= 251
        quest_boost_catch_reward,
        quest_boost_catch_stamina,

        quest_remain_time_prefix,

        quest_open_time_prefix,

        quest_support_character_list,

        quest_get_friend_point_prefix,    //= 257
        #endregion

        #region Stage
        /// <summary>
        /// stage_select_title is 258; this block ends with stage_info at 263.
        /// </summary>
        stage_select_title,
        support_user_select_title,
        support_user_disable_title,
        party_select_title,

        stage_preparation_btn_title,

        stage_info,
        #endregion

        #region MultiPlay

        /// <summary>
        /// The multi-play block runs from multi_play_input_code_label at 264 to
        /// multi_play_notify_message_operation_is_you at 293.
        /// </summary>
        multi_play_input_code_label,
        multi_play_input_code_warning,

        multi_play_party_edit_switch_label,
        multi_play_party_edit_btn_multi_code_label,
        multi_play_party_edit_btn_multi_line_label,

        multi_play_popup_title_line_invite,
        multi_play_popup_message_line_invite,

        multi_play_line_message,

        multi_play_title_room_search,
        multi_play_title_room,

        multi_play_waiting_wanted,
        multi_play_waiting_party_select,

        multi_play_lobby_message_free_room_empty,
        multi_play_lobby_message_secret_room_empty,

        multi_play_room_quest_name_title,
        multi_play_room_stage_name_title,

        multi_play_popup_message_preparation_confirm,

        multi_play_popup_title_line_invite_not_found,
        multi_play_popup_message_line_invite_not_found,

        multi_play_warning_message_guest_deck_select,

        multi_play_dialog_message_random_join_failed,

        multi_play_dialog_message_disconnected_from_host,
        multi_play_dialog_message_disconnected_from_host_stop_play,
        
        multi_play_dialog_message_create_room_failed,
        multi_play_dialog_message_disconnected_room,
        multi_play_dialog_message_failed_to_connect_to_photon,

        multi_play_dialog_message_other_player_party_selecting,

        multi_play_dialog_message_member_missing,

        multi_play_notify_message_player_disconnect,
        multi_play_notify_message_operation_is_you,

        #endregion

        #region Party

        /// <summary>
        /// deck is 294; the three edit_deck keys take 295 to 297.
        /// </summary>
        deck,

        edit_deck_title,
        edit_deck_total_hit_point_of_deck,
        edit_deck_helper_notice,

        #endregion

        #region JobChange

        /// <summary>
        /// job_change_title_base_select is 298; the job-change keys end with
        /// job_change_dialog_result_message at 309.
        /// </summary>
        job_change_title_base_select,

        job_change_title_job_select,
        job_change_title_confirm,

        job_change_item,

        job_change_material_shortage,
        job_change_level_shortage,

        job_change_confirm_base_character,
        job_change_confirm_target_character,
        job_change_confirm_message,

        job_change_btn_submit,

        job_change_popup_title_final_answer,

        job_change_dialog_result_message,

        #endregion

        #region Box
        /// <summary>
        /// character_box_title is 310, the entry that makes character_filter_type_rarity_1 land on
        /// 311.
        /// </summary>
        character_box_title,
        #endregion

        #region Filter
        character_filter_type_rarity_1, // = 311
        character_filter_type_rarity_2, // = 312
        character_filter_type_rarity_3, // = 313
        character_filter_type_rarity_4, // = 314
        character_filter_type_rarity_5, // = 315
        character_filter_type_rarity_6, // = 316
        character_filter_type_other_locked, // = 317
        character_filter_type_other_new, // = 318
        #endregion

        #region Sort
        /// <summary>
        /// The eleven sort types take 319 to 329, and their labels repeat the same order from 330,
        /// so each label is exactly 11 above its type, as with hp at 321 and hp_label at 332;
        /// adding to only one of the two lists changes that gap for the entries after it.
        /// </summary>
        character_sort_type_role,
        character_sort_type_level,
        character_sort_type_hp,
        character_sort_type_physics_attack,
        character_sort_type_physics_defense,
        character_sort_type_magick_attack,
        character_sort_type_magick_defense,
        character_sort_type_locomotion,
        character_sort_type_rarity,
        character_sort_type_job,
        character_sort_type_created,


        character_sort_type_role_label, // = 330
        character_sort_type_level_label,
        character_sort_type_hp_label, // = 332
        character_sort_type_physics_attack_label,
        character_sort_type_physics_defense_label,
        character_sort_type_magick_attack_label,
        character_sort_type_magick_defense_label,
        character_sort_type_locomotion_label,
        character_sort_type_rarity_label,
        character_sort_type_job_label,
        character_sort_type_created_label,
        #endregion

        #region CharacterSell
        /// <summary>
        /// The eight character-sell keys take 341 to 348.
        /// </summary>
        character_sell_title,
        character_sell_btn_clear,
        character_sell_btn_submit,
        character_sell_medal_label,
        character_sell_medal_get_label,
        character_sell_confirm_message,
        character_sell_confirm_popup_title,
        character_sell_complete_dialog_message,
        #endregion

        #region Synthesis
        /// <summary>
        /// synthesis_title is 349; the label and button keys fill 350 to 356 before
        /// synthesis_hp_up.
        /// </summary>
        synthesis_title,
        synthesis_title_material_select,

        synthesis_current_exp_label,
        synthesis_obtain_level_label,
        synthesis_next_level_label,
        synthesis_result_type_label,
        synthesis_material_characters,

        synthesis_btn_submit,

        synthesis_hp_up, // = 357
        synthesis_physics_attack_up,
        synthesis_magic_attack_up, // = 359
        synthesis_physics_defence_up, // = 360
        synthesis_magic_defence_up, // = 361
        synthesis_skill_count_up, // = 362
        synthesis_special_skill_up, // = 363
        /// <summary>
        /// synthesis_locomotion_up is 364; the max-level warnings follow at 365 to 369.
        /// </summary>
        synthesis_locomotion_up,

        synthesis_warning_maxlevel_title,
        synthesis_notice_max_level,
        synthesis_warning_maxlevel_message,

        synthesis_warning_to_max_leve_title,
        synthesis_warning_to_max_level_message,

        synthesis_exp_up_event_running,
        synthesis_exp_up_remain_time_prefix,
        synthesis_exp_up_beginner_boost_remain_rank, // = 372

        #endregion

        #region ItemList
        item_list_title, // = 373

        item_list_detail_popup_title, // = 374
        #endregion

        #region Battle

        /// <summary>
        /// ui_battle_confirm is 375; the banners are lose at 380 and win at 381.
        /// </summary>
        ui_battle_confirm,
        ui_battle_turn_failed,
        ui_battle_turn,
        ui_battle_combo,
        ui_battle_confirmed_more,

        ui_battle_banner_lose,
        ui_battle_banner_win,

        ui_battle_continue_message, // = 382
        ui_battle_continue_message_guest,

        ui_battle_button_abandon,
        ui_battle_button_continue,
        ui_battle_button_continue_guest,
        ui_battle_button_main_menu,

        ui_battle_menu_stage_info,
        ui_battle_btn_retire,
        ui_battle_popup_retire_top,
        ui_battle_popup_retire_center,
        ui_battle_popup_retire_bottom,
        ui_battle_popup_title_continue,
        ui_battle_popup_message_continue,
        ui_battle_continue_description, // = 395

        #region BattleResult

        /// <summary>
        /// BattleResult is nested in Battle, and numbering simply goes on:
        /// battle_result_tap_display is 396.
        /// </summary>
        battle_result_tap_display,
        battle_result_submission_complete,

        battle_result_1_title,
        battle_result_2_title,

        battle_result_get_exp_title_1,
        battle_result_get_exp_title_2,

        battle_result_get_reward_title,

        battle_result_rankup_message,
        battle_result_rankup_max_stamina_message,
        battle_result_rankup_max_friend_message,
        battle_result_rankup_gift_message,
        battle_result_rankup_stamina_recovery_messahe,

        /// <summary>
        /// support_user_list_title is 408 even without the battle_result prefix; its position
        /// inside this block decides its value.
        /// </summary>
        support_user_list_title,

        /// <summary>
        /// The seven event-info titles take 409 to 415.
        /// </summary>
        battle_result_event_info_title_target_item,
        battle_result_event_info_title_get_amount,
        battle_result_event_info_title_get_point,
        battle_result_event_info_title_characters,
        battle_result_event_info_title_leverage,
        battle_result_event_info_title_total_amount,
        battle_result_event_info_title_total_point,

        #endregion

        #endregion

        #region Gacha

        /// <summary>
        /// Value follows position, not prefix: this popup_ key sits in the Gacha block at 416, far
        /// from the other popup keys.
        /// </summary>
        popup_title_gacha_end,
        popup_message_end_gacha,

        gacha_banner_btn_title,
        gacha_stone_notice,
        gacha_play_btn_title,

        gacha_discount_btn_only_first, // = 421
        gacha_discount_btn_remain_count,
        gacha_discount_btn_cost, // = 423

        gacha_by_charge_stone,
        gacha_by_free_stone,
        gacha_select_stone_notice,

        gacha_confirm_play_charge_stone,
        gacha_confirm_play_free_stone,

        gacha_detail,
        gacha_result_title, // = 430

        /// <summary>
        /// The three friend_gacha keys take 431 to 433.
        /// </summary>
        friend_gacha_play_btn,
        friend_gacha_can_play,
        friend_gacha_not_enough_point,
        #endregion

        #region Mission

        /// <summary>
        /// mission_recieve_all is 434; the mission keys end at 441.
        /// </summary>
        mission_recieve_all,

        mission_desc_not_recieved,
        mission_desc_recieved,        //= 436

        mission_remain_time_prefix,
        mission_recieve_remain_time_prefix,

        mission_detail_desc,

        mission_notice_can_receive_num,
        mission_recieve_popup_message,
        #endregion

        #region GiftShip

        /// <summary>
        /// The four giftship keys take 442 to 445, which is why shop_title lands on 446.
        /// </summary>
        giftship_notice_can_receive_num,
        giftship_warning_max_character_num,

        giftship_recieve_popup_title,
        giftship_recieve_popup_message,

        #endregion

        #region Shop

        shop_title, // =446

        shop_popup_title_to,
        shop_popup_title_to_minor, // =448
        shop_popup_title_nothing,

        shop_popup_message_confirm_parent_permit_child,
        shop_popup_message_confirm_parent_permit_young,

        shop_popup_message_none_parent_permit_child,
        shop_popup_message_none_parent_permit_young, // =453

        shop_popup_message_current_month_limit,

        shop_popup_title_age_select,
        shop_popup_message_age_select,

        shop_popup_label_age_select_limit,
        shop_popup_label_age_select_no_limit,

        shop_popup_button_age_select_child, // = 459
        shop_popup_button_age_select_young,
        shop_popup_button_age_select_adult,

        #region IAP

        shop_dialog_message_disable, // =462

        /// <summary>
        /// The IAP dialog keys count on from 462: shop_dialog_message_iap_disabled is 463.
        /// </summary>
        shop_dialog_message_iap_disabled,
        shop_dialog_message_iap_initialize_failed,
        shop_dialog_message_iap_existing_purchase_pending,
        shop_dialog_message_iap_product_unavailable,
        shop_dialog_message_iap_user_cancelled,
        shop_dialog_message_purchase_failed,
        shop_dialog_message_purchase_success, // = 469

        /// <summary>
        /// shop_popup_title_stop is 470 and shop_popup_message_stop 471.
        /// </summary>
        shop_popup_title_stop,
        shop_popup_message_stop,

        #endregion

        #endregion

        #region MedalExchange

        /// <summary>
        /// medal_exchange_title is 472.
        /// </summary>
        medal_exchange_title,
        medal_exchange_event_title, // = 473

        medal_exchange_event_dialog_message_event_end, // = 474

        medal_exchange_category_character,
        medal_exchange_category_material,
        medal_exchange_category_ticket,
        medal_exchange_category_etc,

        medal_exchange_need_label, // = 479
        medal_exchange_count_label,
        medal_exchange_exchange_limit,

        medal_exchange_btn_submit,

        medal_exchange_once_limit_message,
        medal_exchange_up_to_date_time,
        medal_exchange_consume_medal, // = 485
        medal_exchange_event_consume_item,

        medal_exchange_popup_comfirm_title,
        medal_exchange_event_popup_comfirm_title,
        medal_exchange_popup_confirm_message,
        medal_exchange_popup_confirm_alert_message,

        medal_exchange_popup_result_title,
        medal_exchange_popup_result_message,

        medal_exchange_dialog_time_over_message, // = 493

        #endregion

        #region Friend

        /// <summary>
        /// This is the only explicit value in the enum. It equals what position alone gives, since
        /// medal_exchange_dialog_time_over_message above is 493, so it changes nothing now, but it
        /// fixes the value of every later member. Adding a member above without removing one would
        /// give 494 to two names, which C# accepts without error, and removing one above would
        /// leave 493 unused.
        /// </summary>
        friend_menu_list = 494,
        friend_menu_search,
        friend_menu_request,
        friend_menu_invite, // = 497

        #region FriendList
        friend_list_title, // = 498
        #endregion

        #region DetailFriend
        /// <summary>
        /// friend_detail_title is 499. A second region with the same DetailFriend name appears
        /// further down; region names have no effect on values.
        /// </summary>
        friend_detail_title,
        #endregion

        #region InviteFriend

        /// <summary>
        /// The invite keys take 500 to 505.
        /// </summary>
        friend_invite_title,

        friend_invite_line,
        friend_invite_facebook,
        friend_invite_sms,
        friend_invite_email,

        friend_invite_message, // = 505
        #endregion

        #region SearchFriend

        /// <summary>
        /// friend_search_title is 506, and the search keys end at 511.
        /// </summary>
        friend_search_title,

        friend_search_your_id,
        friend_search_description,
        friend_search_btn_title,

        friend_search_message_invalid_search_number,

        friend_search_result_title, // = 511

        #endregion

        #region DetailFriend

        /// <summary>
        /// friend_delete_confrim_message is 512.
        /// </summary>
        friend_delete_confrim_message,
        friend_delete_complete_message, // = 513

        #endregion

        #region FriendRequestList

        /// <summary>
        /// friend_request_list_title is 514; the request keys end at 525.
        /// </summary>
        friend_request_list_title,

        friend_request_confirm_message,

        friend_request_confirm_approve,
        friend_reqeust_confrim_reject,

        friend_request_approve_complete_title,
        friend_request_approve_complete_message,

        friend_request_reject_complete_title,
        friend_request_reject_complete_message,

        friend_request_all_reject_confirm_title,
        friend_request_all_reject_confirm_message,

        friend_request_all_reject_complete_title,
        friend_request_all_reject_complete_message, // = 525

        #endregion

        #endregion

        #region GiftBox

        gift_box_popup_title, // = 526
        gift_box_popup_message_empty,
        gift_box_popup_notice_can_receive_num,

        gift_receive_success, // = 529
        gift_receive_empty, // = 530

        #endregion

        #region Setting

        /// <summary>
        /// important_term_title is 531 and setting_title 532.
        /// </summary>
        important_term_title,
        setting_title,

        #region SettingOther
        /// <summary>
        /// other_title is 533; the nested regions below keep counting, starting with
        /// user_info_title at 534.
        /// </summary>
        other_title,

        #region SettingOtherInfomationInput
        user_info_title,

        user_name_update_title,
        user_comment_update_title,

        user_info_input_field_notice, // = 537
        #endregion

        #region SettingOtherStone

        /// <summary>
        /// The four stone-detail keys take 538 to 541.
        /// </summary>
        other_stone_detail_popup_title,

        other_stone_detail_popup_charge_stone_message,
        other_stone_detail_popup_free_stone_message,
        other_stone_detail_popup_message, // = 541
        #endregion

        #endregion

        #endregion

        #region Attribute
        /// <summary>
        /// none is not the zero value; default(LocalizationKey) is empty, so a field left unset
        /// never equals none.
        /// </summary>
        none, // = 542
        fire, // = 543
        /// <summary>
        /// water is 544, tree 545, thunder 546, light 547 and darkness 548.
        /// </summary>
        water,
        tree,
        thunder,
        light,
        darkness,

        attribute, // = 549
        #endregion

        #region Notification

        local_notification_message_stamina_full, // = 550
        local_notification_message_quest_event, // = 551

        #endregion

        #region Tutorial
        /// <summary>
        /// Titles and messages alternate from 552: tutorial_battle_title_0n is 552 + 2n and its
        /// message is one higher, so title_05 is 562 and message_05 is 563.
        /// </summary>
        tutorial_battle_title_00,
        tutorial_battle_message_00,
        tutorial_battle_title_01,
        tutorial_battle_message_01,
        tutorial_battle_title_02,
        tutorial_battle_message_02_1,
        tutorial_battle_title_03,
        tutorial_battle_message_03,
        tutorial_battle_title_04,
        tutorial_battle_message_04,
        tutorial_battle_title_05,
        tutorial_battle_message_05,

        tutorial_pull, // = 564
        
        /// <summary>
        /// tutorial_battle_finish_title is 565 and tutorial_battle_finish_message 566.
        /// </summary>
        tutorial_battle_finish_title,
        tutorial_battle_finish_message,

        tutorial_mission_popup_title,
        tutorial_mission_popup_message, // = 568

        tutorial_gacha_popup_title,
        tutorial_gacha_popup_message, // = 570

        tutorial_synthesis_popup_title,
        tutorial_synthesis_popup_message, // = 572

        /// <summary>
        /// The four open-skill keys take 573 to 576.
        /// </summary>
        tutorial_open_skill_before_title,
        tutorial_open_skill_before_message,
        tutorial_open_skill_after_title,
        tutorial_open_skill_after_message, // = 576

        tutorial_change_job_title,
        tutorial_change_job_message, // = 578

        tutorial_end_title,
        tutorial_end_message,  // = 580

        tutorial_popup_gem_get_title, // = 581
        tutorial_popup_gacha_play_title, // = 582

        #endregion

        #region BeginnerBoost

        beginner_boost_popup_title, // = 583
        beginner_boost_popup_sub_title,
        beginner_boost_popup_message_synthesis,
        beginner_boost_popup_message_exp, // = 586

        #endregion

        #region Others

        /// <summary>
        /// Global_DropItemTitle is 587. This block is in ordinal order, uppercase before lowercase,
        /// and holds 112 members running up to 698; inserting a member in alphabetical place shifts
        /// every later member in the block by one.
        /// </summary>
        Global_DropItemTitle,
        MultiSecretCodeInput_button_entry,
        MultiSecretCode_button_entry,
        /// <summary>
        /// api_failed_1 is 590 and api_failed_2 591.
        /// </summary>
        api_failed_1,
        api_failed_2,
        awaiting_award,
        battle_result_summary_not_received_popup_description,
        battle_result_summary_not_received_popup_message,
        battle_select_fairy_error_message_pleese_select_european,
        common_error_title,
        completion_date,
        confirm_episode_unlock,
        confirm_message_delete_chache,
        confirm_message_retry_download,
        confirm_title_delete_chache,
        connection_error,
        connection_error_sub,
        dialog_api_error_message,
        dialog_api_error_title,
        dialog_friend_request_complete_header,
        dialog_friend_request_complete_text,
        dialog_message_accessible_api_error,
        dialog_message_accessible_api_error_description,
        dialog_message_comment_no_inputed,
        dialog_message_user_name_no_inputed,
        dialog_not_enough_stamina,
        dialog_not_enough_stamina_long,
        dialog_shop_header,
        dialog_shop_message,
        dialog_shop_message_end,
        dialog_shop_message_payment_error,
        dialog_synthesis_max_level_confirm_message,
        download_maintenance_1,
        download_maintenance_2,
        expiring_into,
        friend_approve_complete,
        friend_approve_complete_message,
        friend_delete,
        friend_delete_message,
        friend_reject_complete,
        friend_reject_complete_message,
        gacha_confirm_title,
        gacha_end_msg_1,
        gacha_end_msg_2,
        gacha_free_confirm,
        gacha_round_confirm,
        general_app_service_notice_title,
        gift_box_title,
        giftship_receive_title,
        goodbye_detail,
        goodbye_title,
        info,
        max_character_notice_title,
        menu_back_disabled,
        menu_back_enabled,
        menu_normal,
        menu_selected,
        msgBox_confirm_battle_resume_content,
        msgBox_confirm_title_confirm,
        /// <summary>
        /// The msg_intro keys run from 04 to 17 as 646 to 659, so each value is its suffix plus
        /// 642.
        /// </summary>
        msg_intro_04,
        msg_intro_05,
        msg_intro_06,
        msg_intro_07,
        msg_intro_08,
        msg_intro_09,
        msg_intro_10,
        msg_intro_11,
        msg_intro_12,
        msg_intro_13,
        msg_intro_14,
        msg_intro_15,
        msg_intro_16,
        msg_intro_17,
        multi_play_dialog_message_disconnected_to_back_to_room,
        multi_play_dialog_message_disconnected_to_search,
        multi_play_line_check_description,
        multi_play_line_check_main_title,
        multi_play_popup_message_preparation_notice,
        multi_play_popup_message_preparation_title,
        note_rank_max,
        other_stone_detail_title,
        /// <summary>
        /// phase_paused is 668.
        /// </summary>
        phase_paused,
        popup_battle_continue_title,
        popup_message_api_timeout_error,
        popup_message_wifi_error,
        popup_need_app_update_message,
        popup_need_resource_update,
        popup_title_charge_stone_not_enough,
        popup_title_confirm_base_set,
        popup_title_filter_sort,
        popup_title_info,
        popup_top,
        quest_login_bonus_error_end,
        quest_login_bonus_error_end_detail,
        quest_missing_reward,
        quest_remain_time_error,
        received_award,
        retry_infomation,
        shop_popup_message_no,
        shop_popup_message_no_to_adult,
        shop_popup_message_no_to_child,
        shop_popup_message_to_adult,
        shop_popup_message_to_child,
        shop_popup_title_no,
        shop_popup_title_no_to,
        shop_popup_title_shop,
        stamina_recovery_complete_dialog_message,
        title_confirmation,
        title_notice,
        ui_battle_description_continue,
        ui_battle_description_retire,
        /// <summary>
        /// ui_battle_tutorial_continue is 698, the highest value, because it is the last member.
        /// </summary>
        ui_battle_tutorial_continue,

        #endregion
    }
}
