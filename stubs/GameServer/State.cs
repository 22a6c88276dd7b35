// The game server stand-in's data: the seed file and each user's state, named field for field as the client reads them.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Monsum.GameServer
{
    /// <summary>What seed.json holds: the static data served as is, the user template and the tables the answers are built from.</summary>
    public sealed class Seed
    {
        public string static_data_hash = "";
        public JObject static_data = new JObject();
        public UserState user = new UserState();
        public List<JObject> others = new List<JObject>();
        public List<JObject> quests = new List<JObject>();
        public List<JObject> stages = new List<JObject>();
        public List<JObject> gachas = new List<JObject>();
        public List<JObject> medal_shop = new List<JObject>();
        public JObject login_bonus = new JObject();          // the daily bonus: its giftship_infos one a day, in order
        public JObject rankup_gift = new JObject();          // the gift of each rank that a win gains
        public List<JObject> banners = new List<JObject>();
        public List<JObject> waiting_quests = new List<JObject>(); // quest_key, begin_in: seconds from now
        public List<JObject> medal_shop_events = new List<JObject>();
        public string[] other_bundles = new string[0];      // the "other" asset bundles the client loads by name
        public string[] skus = new string[0];

        public static Seed Load(string path)
        {
            return JsonConvert.DeserializeObject<Seed>(File.ReadAllText(path));
        }

        public JObject GameConfig { get { return (JObject)this.static_data["game_config"]; } }

        public string Config(string key) { return (string)this.GameConfig[key]; }

        /// <summary>The static data row of the list <paramref name="list"/> whose <paramref name="field"/> is <paramref name="value"/>, or null.</summary>
        public JObject Master(string list, string value, string field = "key")
        {
            var rows = this.static_data[list] as JArray;
            return rows == null ? null : rows.OfType<JObject>().FirstOrDefault(x => (string)x[field] == value);
        }
    }

    /// <summary>One user: what the client reads back in later calls.</summary>
    public sealed class UserState
    {
        public string uid = "", client_code = "", name = "", comment = "";
        public int user_id, search_number, rank = 1, exp, current_stamina, max_stamina, max_character, max_friend, max_expand_friend_box;
        public bool tutorial_battle_complete, tutorial_complete;
        public string login_bonus_day = ""; // the day (yyyy-MM-dd) of the last login bonus given
        public int login_bonus_count;       // login bonuses given so far
        public List<UserCharacterInfo> characters = new List<UserCharacterInfo>();
        public List<DeckInfo> decks = new List<DeckInfo>();
        public List<ItemAmountInfo> items = new List<ItemAmountInfo>();
        public List<UserLetter> letters = new List<UserLetter>();
        public List<UserMissionInfo> missions = new List<UserMissionInfo>();
        public List<JObject> xlogin_logs = new List<JObject>(); // login bonuses the next home answer shows, once
        public List<int> friend_ids = new List<int>(), favorite_ids = new List<int>(), request_from_ids = new List<int>(), sent_request_ids = new List<int>();
        public List<string> cleared_stages = new List<string>();
        public Dictionary<string, int> gacha_turns = new Dictionary<string, int>();
        public Dictionary<string, int> gacha_discounts = new Dictionary<string, int>(); // discounted draws played, by gacha
        public Dictionary<int, int> medal_exchanges = new Dictionary<int, int>();

        public int Amount(string itemKey)
        {
            var item = this.items.FirstOrDefault(x => x.item_key == itemKey);
            return item == null ? 0 : item.amount;
        }

        public void AddItem(string itemKey, int amount)
        {
            var item = this.items.FirstOrDefault(x => x.item_key == itemKey);
            if (item == null)
            {
                this.items.Add(item = new ItemAmountInfo { item_key = itemKey });
            }
            item.amount += amount;
        }

        public UserCharacterInfo Character(int id)
        {
            return this.characters.FirstOrDefault(x => x.id == id);
        }

        public UserState Clone()
        {
            return JsonConvert.DeserializeObject<UserState>(JsonConvert.SerializeObject(this));
        }
    }

    public sealed class UserCharacterInfo
    {
        public string character_key = "";
        public int id, level = 1, exp, hit_point, physical_attack, magic_attack, physical_defense, magic_defense, locomotion;
        public bool lock_flag;
        public int potential_level, battle_skill_count_up, special_skill_turn_down, obtain_exp;
        public long created_times, updated_times;
    }

    public sealed class DeckInfo
    {
        public int id, position;
        public int[] user_character_info_ids = new int[0];
    }

    public sealed class ItemAmountInfo
    {
        public string item_key = "";
        public int amount;
    }

    public sealed class GiftshipInfo
    {
        public string name = "", object_type = "item", object_key = "";
        public int amount;
        public bool new_flag;
    }

    public sealed class UserLetter
    {
        public int id;
        public string title = "";
        public GiftshipInfo giftship_info = new GiftshipInfo();
        public long end_time;
    }

    public sealed class UserMissionInfo
    {
        public string mission_key = "", mission_type = "normal_mission", name = "", description = "", image = "";
        public int position;
        public long time_left;
        public bool achieve_flag, new_flag, collected_flag;
        public GiftshipInfo reward = new GiftshipInfo();
    }
}
