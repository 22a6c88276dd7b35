// The game server stand-in's answers, one per URL that a client Param class names.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Monsum.GameServer
{
    public sealed partial class GameServer
    {
        const long FarFuture = 4102444800; // 2100-01-01, the end time of the letters made here

        void MapRoutes()
        {
            this.Map("POST", "/api/v1/users/registration.json", this.Registration);
            this.Map("POST", "/api/v1/users/login.json", this.Login);
            this.Map("GET", "/api/v1/static_datas/all.json", r => (JObject)this.Seed.static_data.DeepClone());
            this.Map("GET", "/api/v1/dynamic_datas/all.json", this.DynamicData);
            this.Map("GET", "/api/v4/home.json", this.Home);
            this.Map("GET", "/api/v1/quest/states.json", this.QuestStates);
            this.Map("GET", "/api/v1/quest/support_users.json", r => { var u = Need(r); return Obj("support_users", this.Seed.others.Select(x => this.SupportUser(u, x)).ToList()); });
            this.Map("POST", "/api/v2/quest/stages/preparation.json", this.Preparation);
            this.Map("POST", "/api/v2/quest/stages/preparation_multi_play.json", this.PreparationMultiPlay);
            this.Map("POST", "/api/v1/quest/stages/continue.json", this.Continue);
            this.Map("POST", "/api/v1/quest/stages/result.json", this.Result);
            // The gacha screen lists the gachas played with stones; the friend gacha is played from the home's gacha page.
            this.Map("GET", "/api/v1/gacha.json", r => Obj("gacha_base_infos", this.Gachas(Need(r)).Where(x => (string)x["gacha_type"] != "friend_gacha")));
            this.Map("POST", "/api/v1/gacha/play.json", this.GachaPlay);
            this.Map("POST", "/api/v1/gacha/play/friend_point.json", this.GachaPlayFriendPoint);
            this.Map("GET", "/api/v1/missions/user_mission_infos.json", r => Obj("user_mission_infos", Need(r).missions));
            this.Map("POST", "/api/v1/missions/opened.json", this.MissionOpened);
            this.Map("PUT", "/api/v1/missions/reward_one.json", r => this.MissionRewards(r, x => x.mission_key == (string)r.Body["mission_key"]));
            this.Map("PUT", "/api/v1/missions/reward_bulk.json", r => this.MissionRewards(r, x => x.mission_type == (string)r.Body["mission_type"]));
            this.Map("GET", "/api/v1/user_letters.json", r => Letters(Need(r)));
            this.Map("PUT", "/api/v1/user_letters/{id}.json", this.LetterReceive);
            this.Map("POST", "/api/v1/user_letters/bulk.json", this.LetterBulk);
            this.Map("PUT", "/api/v1/fireball/deck_member.json", this.DeckMember);
            this.Map("PUT", "/api/v1/fireball/combine.json", this.Combine);
            this.Map("PUT", "/api/v1/fireball/job_change.json", this.JobChange);
            this.Map("DELETE", "/api/v1/fireball/discard_sell.json", this.DiscardSell);
            this.Map("GET", "/api/v1/fireball/user_character_infos.json", r => Obj("user_character_infos", Need(r).characters));
            this.Map("PUT", "/api/v1/fireball/acardships/{id}/lock.json", r => this.Lock(r, true));
            this.Map("PUT", "/api/v1/fireball/acardships/{id}/unlock.json", r => this.Lock(r, false));
            this.Map("GET", "/api/v1/medal_shop/schedules.json", r => Obj("medal_shop_schedules", this.Schedules(Need(r))));
            this.Map("POST", "/api/v1/medal_shop/exchange.json", this.MedalExchange);
            this.Map("PUT", "/api/v1/profiles.json", this.Profile);
            this.Map("PUT", "/api/v1/profiles/vars/stamina_recovery.json", this.StaminaRecovery);
            this.Map("PUT", "/api/v1/profiles/vars/acards_possess_max_expand.json", this.ExpandCharacterBox);
            this.Map("PUT", "/api/v1/profiles/vars/friend_box_expand.json", this.ExpandFriendBox);
            this.Map("GET", "/api/v1/shop/purchase_info.json", r => Obj("shop_end_flag", false, "shop_enable_flag", true, "current_month_purchase_price", 0, "skus", this.Seed.skus));
            this.Map("POST", "/api/v1/payment.json", r => { throw new ApiException(400, "unpaid", "The payment was not completed: no stones were granted."); });
            this.Map("GET", "/api/v1/friendships.json", this.Friendships);
            this.Map("DELETE", "/api/v1/friendships.json", r => this.Friendship(r, u =>
            {
                int id = this.FriendId(r);
                u.friend_ids.Remove(id);
                u.favorite_ids.Remove(id);
                var other = this.Registered(id);
                if (other != null)
                {
                    other.friend_ids.Remove(u.user_id);
                    other.favorite_ids.Remove(u.user_id);
                }
            }));
            this.Map("PUT", "/api/v1/friendships/add_favorite.json", r => this.Friendship(r, u => { if (!u.favorite_ids.Contains(this.FriendId(r))) { u.favorite_ids.Add(this.FriendId(r)); } }));
            this.Map("PUT", "/api/v1/friendships/remove_favorite.json", r => this.Friendship(r, u => u.favorite_ids.Remove(this.FriendId(r))));
            this.Map("GET", "/api/v1/friend_requests.json", r => Obj("friend_candidate_infos", Need(r).request_from_ids.Select(x => Candidate(this.Other(x)))));
            this.Map("POST", "/api/v1/friend_requests.json", this.FriendRequestPost);
            this.Map("DELETE", "/api/v1/friend_requests.json", r => { this.Reject(Need(r), (int)this.Other((int?)r.Body["from_user_id"] ?? 0)["user_id"]); return new JObject(); });
            this.Map("PUT", "/api/v1/friend_requests/apply.json", this.FriendRequestApply);
            this.Map("DELETE", "/api/v1/friend_requests/bulk.json", r => { var u = Need(r); u.request_from_ids.ToList().ForEach(x => this.Reject(u, x)); return new JObject(); });
            this.Map("GET", "/api/v1/user_search/{number}.json", this.UserSearch);
            this.Map("POST", "/api/v1/action_log.json", r => new JObject());
            // The asset bundles the client loads, by type (AssetBundleTypes: character, item, other), each "name:version"; served blank.
            this.Map("GET", "/AssetBundleData.json", r => Obj("ResourceVersionCode", "1", "keys", new[] { 0, 1, 2 },
                "values", this.Bundles().Select(x => string.Join(",", x.Select(y => y + ":1").ToArray()))));
        }

        /// <summary>The bundle names by type: the characters' and enemies' families, the items' categories, and the other bundles of the seed.</summary>
        IEnumerable<IEnumerable<string>> Bundles()
        {
            var data = this.Seed.static_data;
            yield return data["character_infos"].Select(x => (string)x["family_key"]).Concat(data["character_graphic_infos"].Select(x => ((string)x["key"]).Split('_')[0])).Distinct();
            yield return data["item_infos"].Select(x => (string)x["category_key"]).Distinct();
            yield return this.Seed.other_bundles;
        }

        /// <summary>Whether <paramref name="path"/> is the URL of a listed bundle: /Android/{type}/{name}.</summary>
        bool IsBundle(string path)
        {
            var parts = path.Split('/');
            var types = new[] { "character", "item", "other" };
            return parts.Length == 4 && parts[1] == "Android" && Array.IndexOf(types, parts[2]) >= 0 && this.Bundles().ElementAt(Array.IndexOf(types, parts[2])).Contains(parts[3]);
        }

        static UserState Need(Request r)
        {
            if (r.User == null)
            {
                throw new ApiException(401, "unknown_user", "No user has the uid of this request (X-Uid).");
            }
            return r.User;
        }

        // ---- users ----

        /// <summary>Registers a new user made from the seed's template, as the registration API does.</summary>
        public UserState CreateUser(string clientCode, string name = null)
        {
            lock (this.gate)
            {
                var user = this.Seed.user.Clone();
                user.uid = Guid.NewGuid().ToString("N");
                user.client_code = clientCode ?? "";
                user.name = string.IsNullOrEmpty(name) ? user.name : name;
                user.search_number = 200000001 + this.Users.Count;
                user.user_id = this.Users.Select(x => x.user_id).DefaultIfEmpty(1000).Max() + 1;
                this.Users.RemoveAll(x => x.client_code == user.client_code && user.client_code != "");
                this.Users.Add(user);
                this.User = user;
                return user;
            }
        }

        JObject Registration(Request r)
        {
            var user = this.CreateUser((string)r.Body["client_code"], (string)r.Body["input_name"]);
            return Obj("user", Obj("client_code", user.client_code, "search_number", user.search_number), "uid", user.uid);
        }

        JObject Login(Request r)
        {
            var code = (string)r.Body["client_code"];
            var user = this.Users.FirstOrDefault(x => !string.IsNullOrEmpty(code) && x.client_code == code);
            if (user == null)
            {
                // A new user: the client keeps this flag through registration, so it is the template's.
                return Obj("uid", "", "search_number", 0, "tutorial_battle_complete_flag", this.Seed.user.tutorial_battle_complete);
            }
            this.User = user;
            return Obj("uid", user.uid, "search_number", user.search_number, "tutorial_battle_complete_flag", user.tutorial_battle_complete);
        }

        JObject DynamicData(Request r)
        {
            var u = Need(r);
            return Obj("deck_infos", u.decks, "drop_equipment_keys", new JArray(), "header_info", this.Header(u), "item_amount_infos", u.items,
                "max_character", u.max_character, "max_friend", u.max_friend, "max_expand_friend_box", u.max_expand_friend_box,
                "user_character_infos", u.characters);
        }

        JObject Header(UserState u)
        {
            return Obj("current_stamina", u.current_stamina, "max_stamina", u.max_stamina, "recovery_time_left_stamina", this.RecoveryLeft(u), "nickname", u.name,
                "comment", u.comment, "rank", u.rank, "exp_current", u.exp, "exp_begin", this.RankExp(u.rank), "exp_end", this.RankExp(u.rank + 1));
        }

        /// <summary>Seconds to the next stamina point: none recovers here, so a whole interval while below the maximum (0 would make the client count one more).</summary>
        int RecoveryLeft(UserState u)
        {
            return u.current_stamina < u.max_stamina ? (int)this.Seed.GameConfig["stamina_recovery_interval"] : 0;
        }

        int RankExp(int rank)
        {
            var ranks = this.Seed.static_data["user_rank_infos"].OrderBy(x => (int)x["rank"]).ToList();
            var row = ranks.LastOrDefault(x => (int)x["rank"] <= rank);
            return row == null ? 0 : (int)row["exp"];
        }

        JObject Home(Request r)
        {
            var u = Need(r);
            var banners = this.Seed.gachas.Where(x => x["banner_image_url"] != null).Select(x => Obj("gacha_key", x["gacha_key"], "image_url", x["banner_image_url"]));
            this.LoginBonus(u);
            var loginLogs = new JArray(u.xlogin_logs);
            u.xlogin_logs.Clear();
            return Obj("header_info", this.Header(u),
                "mypage", Obj("banner_infos", this.Seed.banners, "guerrilla_quest_time_left", 0, "active_quest_boost_infos", new JArray(), "user_letters", u.letters,
                    "medal_shop_event_infos", this.MedalShopEvents(u), "exp_leverage_event_begin_time_left", 0, "exp_leverage_event_end_time_left", 0),
                "gachapage", Obj("gacha_banner_infos", banners, "gacha_base_infos", this.Gachas(u)),
                "xlogin_logs", loginLogs, "waiting_quest_infos", this.Seed.waiting_quests.Select(x => Obj("name",
                    this.Seed.quests.First(y => (string)y["key"] == (string)x["quest_key"])["name"], "begin_time", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (long)x["begin_in"])), "oshirase_last_update_times", 0, "gift_num", u.letters.Count,
                "friend_request_oshirase_num", u.request_from_ids.Count, "friend_approve_oshirase_num", 0, "tutorial_complete_flag", u.tutorial_complete,
                "first_stage_clear_flag", u.cleared_stages.Count > 0, "continous_login_bonus_url", "",
                "beginner_boost_info", Obj("active_flag", false, "max_rank", 10, "user_exp_leverage", 1.0));
        }

        /// <summary>The first home of a day: the seed's bonus of the user's next day, its gift sent to the gift box.</summary>
        void LoginBonus(UserState u)
        {
            var today = DateTime.UtcNow.ToString("yyyy-MM-dd");
            var days = this.Seed.login_bonus["giftship_infos"] as JArray;
            if (days == null || days.Count == 0 || u.login_bonus_day == today)
            {
                return;
            }
            int day = u.login_bonus_count % days.Count;
            var log = (JObject)this.Seed.login_bonus.DeepClone();
            log["continuation_counter"] = u.login_bonus_count + 1;
            log["stamp_index_begin"] = day;
            log["stamp_index_end"] = day + 1;
            u.login_bonus_day = today;
            u.login_bonus_count++;
            u.xlogin_logs.Add(log);
            u.letters.Add(new UserLetter
            {
                id = u.letters.Select(y => y.id).DefaultIfEmpty(0).Max() + 1, title = (string)log["name"], giftship_info = days[day].ToObject<GiftshipInfo>(), end_time = FarFuture,
            });
        }

        // ---- items, characters and gifts ----

        /// <summary>Takes <paramref name="amount"/> of each item, or none of them when one is short.</summary>
        void Spend(UserState u, params object[] itemAmounts)
        {
            for (int i = 0; i < itemAmounts.Length; i += 2)
            {
                var key = (string)itemAmounts[i];
                if (key != null && u.Amount(key) < (int)itemAmounts[i + 1])
                {
                    var info = this.Seed.Master("item_infos", key);
                    throw BadRequest("Not enough " + (info == null ? key : (string)info["name"]) + ".");
                }
            }
            for (int i = 0; i < itemAmounts.Length; i += 2)
            {
                if (itemAmounts[i] != null)
                {
                    u.AddItem((string)itemAmounts[i], -(int)itemAmounts[i + 1]);
                }
            }
        }

        /// <summary>Spends the free or the paid stones, as <paramref name="itemKey"/> says, at the game config's price.</summary>
        void SpendStones(UserState u, string itemKey, string costName)
        {
            bool charge = itemKey == this.Seed.Config("charge_stone_item_key");
            var key = charge ? itemKey : this.Seed.Config("free_stone_item_key");
            this.Spend(u, key, (int)this.Seed.GameConfig[costName + (charge ? "_charge_stone_cost" : "_free_stone_cost")]);
        }

        UserCharacterInfo AddCharacter(UserState u, string characterKey)
        {
            var master = this.Seed.Master("character_infos", characterKey);
            if (master == null)
            {
                throw BadRequest("No character " + characterKey + ".");
            }
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var c = this.AtLevel(new UserCharacterInfo
            {
                character_key = characterKey, id = u.characters.Select(x => x.id).DefaultIfEmpty(0).Max() + 1,
                obtain_exp = (int)this.Seed.Master("official_rarity_infos", (string)master["official_rarity_key"])["obtain_exp"], created_times = now, updated_times = now,
            });
            u.characters.Add(c);
            return c;
        }

        /// <summary>The stat <paramref name="name"/> of the character <paramref name="master"/> at <paramref name="level"/>, as the client computes it
        /// (DomainModelUtils.CalculateStat): from its _min at level 1 to its _max at level 99.</summary>
        static int Stat(JObject master, string name, int level)
        {
            float min = (float)master[name + "_min"], max = (float)master[name + "_max"];
            return (int)Math.Round(min + (max - min) * ((float)(Math.Min(Math.Max(level, 1), 99) - 1) / (99 - 1)));
        }

        /// <summary>Gives <paramref name="c"/> its character's stats at its level, as the client's UserCharacterInfo(csv, level) does.</summary>
        UserCharacterInfo AtLevel(UserCharacterInfo c)
        {
            var master = this.Seed.Master("character_infos", c.character_key);
            c.hit_point = Stat(master, "hit_point", c.level);
            c.physical_attack = Stat(master, "physical_attack", c.level);
            c.magic_attack = Stat(master, "magic_attack", c.level);
            c.physical_defense = Stat(master, "physical_defense", c.level);
            c.magic_defense = Stat(master, "magic_defense", c.level);
            c.locomotion = (int)master["locomotion"];
            return c;
        }

        void RemoveCharacters(UserState u, IEnumerable<int> ids)
        {
            var gone = new HashSet<int>(ids);
            u.characters.RemoveAll(x => gone.Contains(x.id));
            foreach (var deck in u.decks)
            {
                deck.user_character_info_ids = deck.user_character_info_ids.Select(x => gone.Contains(x) ? -1 : x).ToArray();
            }
        }

        void Grant(UserState u, GiftshipInfo gift)
        {
            if (gift.object_type == "item")
            {
                u.AddItem(gift.object_key, gift.amount);
            }
            else if (gift.object_type == "acard")
            {
                for (int i = 0; i < gift.amount; i++)
                {
                    this.AddCharacter(u, gift.object_key);
                }
            }
        }

        static JObject Letters(UserState u, params object[] more)
        {
            var o = Obj(more);
            o["user_letters"] = J(u.letters);
            o["item_amount_infos"] = J(u.items);
            o["user_character_infos"] = J(u.characters);
            return o;
        }

        JObject LetterReceive(Request r)
        {
            var u = Need(r);
            var letter = u.letters.FirstOrDefault(x => x.id.ToString() == r.Match.Groups["id"].Value);
            if (letter == null)
            {
                throw NotFound("No letter " + r.Match.Groups["id"].Value + ".");
            }
            this.Grant(u, letter.giftship_info);
            u.letters.Remove(letter);
            return Letters(u);
        }

        JObject LetterBulk(Request r)
        {
            var u = Need(r);
            var gifts = u.letters.Select(x => x.giftship_info).ToList();
            gifts.ForEach(x => this.Grant(u, x));
            u.letters.Clear();
            return Letters(u, "giftship_infos", gifts, "cannot_receive_chara_flag", false);
        }

        JObject MissionOpened(Request r)
        {
            var mission = Need(r).missions.FirstOrDefault(x => x.mission_key == (string)r.Body["mission_key"]);
            if (mission == null)
            {
                throw NotFound("No mission " + r.Body["mission_key"] + ".");
            }
            mission.new_flag = false;
            return new JObject();
        }

        JObject MissionRewards(Request r, Func<UserMissionInfo, bool> which)
        {
            var u = Need(r);
            var missions = u.missions.Where(x => which(x) && x.achieve_flag && !x.collected_flag).ToList();
            if (missions.Count == 0 && r.Body["mission_key"] != null)
            {
                throw BadRequest("This mission's reward cannot be received.");
            }
            foreach (var mission in missions)
            {
                mission.collected_flag = true;
                mission.new_flag = false;
                this.Grant(u, mission.reward);
            }
            return Obj("collected_list", missions.Select(x => Obj("mission_key", x.mission_key, "giftship_info", x.reward)), "cannot_receive_chara_flag", false,
                "item_amount_infos", u.items, "user_character_infos", u.characters);
        }

        // ---- gacha ----

        /// <summary>The gachas as <paramref name="u"/> sees them: its discounted draws counted, a played once-only gacha no longer offered.</summary>
        IEnumerable<JObject> Gachas(UserState u)
        {
            return this.Seed.gachas.Select(x =>
            {
                var g = Without(x, "pool", "banner_image_url");
                var once = g["gacha_info"]["once_gacha_cost_info"];
                int played;
                u.gacha_discounts.TryGetValue((string)x["gacha_key"], out played);
                once["discount_play_count"] = played;
                return g;
            }).Where(x => !(bool)x["gacha_info"]["only_once_flag"] || (int)x["gacha_info"]["once_gacha_cost_info"]["discount_play_count"] == 0).ToList();
        }

        JObject Gacha(Func<JObject, bool> which, string name)
        {
            var gacha = this.Seed.gachas.FirstOrDefault(which);
            if (gacha == null)
            {
                throw NotFound("No gacha " + name + ".");
            }
            return gacha;
        }

        /// <summary>No odds: the gacha's pool is dealt in turn, each user from its start.</summary>
        JObject Draw(UserState u, JObject gacha, int count)
        {
            var key = (string)gacha["gacha_key"];
            var pool = gacha["pool"].Select(x => (string)x).ToList();
            int turn;
            u.gacha_turns.TryGetValue(key, out turn);
            var results = new JArray();
            for (int i = 0; i < count; i++, turn++)
            {
                var characterKey = pool[turn % pool.Count];
                var isNew = u.characters.All(x => x.character_key != characterKey);
                this.AddCharacter(u, characterKey);
                results.Add(Obj("character_info", this.Seed.Master("character_infos", characterKey), "new_flag", isNew));
            }
            u.gacha_turns[key] = turn;
            return Obj("gacha_result_infos", results, "gacha_info", gacha["gacha_info"], "user_character_infos", u.characters, "item_amount_infos", u.items);
        }

        JObject GachaPlay(Request r)
        {
            var u = Need(r);
            var gacha = this.Gacha(x => (string)x["gacha_key"] == (string)r.Body["gacha_key"], (string)r.Body["gacha_key"]);
            var offered = this.Gachas(u).FirstOrDefault(x => (string)x["gacha_key"] == (string)gacha["gacha_key"]);
            if (offered == null)
            {
                throw BadRequest("This gacha is no longer offered.");
            }
            int count = Math.Max(1, (int?)r.Body["lottery_count"] ?? 1);
            var costs = new[] { offered["gacha_info"]["once_gacha_cost_info"], offered["gacha_info"]["continuous_gacha_cost_info"] };
            var cost = costs.FirstOrDefault(x => x != null && x.Type == JTokenType.Object && (int)x["lottery_count"] == count) ?? costs[0];
            var itemKey = (string)r.Body["item_key"];
            bool charge = itemKey == this.Seed.Config("charge_stone_item_key");
            int price = (int)cost[charge ? "require_charge_stone_num" : "require_free_stone_num"] * (count == (int)cost["lottery_count"] ? 1 : count);
            // A discounted draw, while the user has played fewer than its count: paid stones at the discounted price.
            bool discount = charge && count == (int)cost["lottery_count"] && (int)cost["discount_play_count"] < (int)cost["discount_max_count"];
            this.Spend(u, charge ? itemKey : this.Seed.Config("free_stone_item_key"), discount ? (int)cost["discount_charge_stone_num"] : price);
            if (discount)
            {
                u.gacha_discounts[(string)gacha["gacha_key"]] = (int)cost["discount_play_count"] + 1;
            }
            return this.Draw(u, gacha, count);
        }

        JObject GachaPlayFriendPoint(Request r)
        {
            var u = Need(r);
            var gacha = this.Gacha(x => (string)x["gacha_type"] == "friend_gacha", "friend_gacha");
            int count = Math.Max(1, (int?)r.Body["lottery_count"] ?? 1);
            this.Spend(u, this.Seed.Config("friend_point_item_key"), (int)gacha["friend_gacha_info"]["need_friend_point"] * count);
            return this.Draw(u, gacha, count);
        }

        // ---- quests and stages ----

        JObject Stage(string key)
        {
            var stage = this.Seed.stages.FirstOrDefault(x => (string)x["key"] == key);
            if (stage == null)
            {
                throw NotFound("No stage " + key + ".");
            }
            return stage;
        }

        JObject QuestStates(Request r)
        {
            var u = Need(r);
            var stages = this.Seed.stages.Select(x =>
            {
                var s = Without(x, "battle", "rewards");
                if (u.cleared_stages.Contains((string)x["key"]))
                {
                    s["status"] = "cleared";
                }
                return s;
            });
            return Obj("quest_state_infos", this.Seed.quests, "stage_state_infos", stages);
        }

        static JObject BattleCharacter(string uid, string name, int playerNum, object character)
        {
            return Obj("uid", uid, "user_name", name, "player_num", playerNum, "user_character_info", character);
        }

        IEnumerable<JObject> DeckMembers(UserState u, int deckId, int playerNum)
        {
            var deck = u.decks.FirstOrDefault(x => x.id == deckId) ?? u.decks.First();
            return deck.user_character_info_ids.Select(x => u.Character(x)).Where(x => x != null).Select(x => BattleCharacter(u.uid, u.name, playerNum, x));
        }

        /// <summary>The stage's battle: its map_json names the stage file (stage_1), the id is the stage preparation id, counted from 1.</summary>
        JObject Prepare(UserState u, string stageKey, bool spend, IEnumerable<JObject> members, JObject supportUser)
        {
            var stage = this.Stage(stageKey);
            int cost = (int)stage["cost"];
            if (spend && u.current_stamina < cost)
            {
                throw BadRequest("Not enough stamina.");
            }
            if (spend)
            {
                u.current_stamina -= cost;
            }
            var characters = new JArray(members);
            if (supportUser != null)
            {
                var c = (JObject)supportUser["support_character"].DeepClone();
                c.Merge(Obj("id", 0, "lock_flag", false, "obtain_exp", 0, "created_times", 0, "updated_times", 0));
                characters.Add(BattleCharacter(u.uid, (string)supportUser["name"], 1, c));
            }
            int id = this.nextPreparationId++;
            this.preparations[id] = Obj("stage_key", stageKey, "support_user_id", supportUser == null ? 0 : (int)supportUser["user_id"]);
            var battle = (JObject)stage["battle"];
            var quest = this.Seed.quests.FirstOrDefault(x => (string)x["key"] == (string)stage["quest_key"]);
            return Obj("id", id, "object_box_colors", battle["object_box_colors"], "battle_character_infos", characters, "map_json", battle["map_json"],
                "enemy_dynamic_infos", battle["enemy_dynamic_infos"], "quest_name", quest == null ? "" : quest["name"], "stage_name", stage["name"],
                "submissions", stage["submissions"], "normal_bgm", battle["normal_bgm"], "boss_normal_bgm", battle["boss_normal_bgm"],
                "boss_last_bgm", battle["boss_last_bgm"], "speed_clear_turn", battle["speed_clear_turn"], "current_stamina", u.current_stamina,
                "recovery_time_left_stamina", this.RecoveryLeft(u));
        }

        JObject Preparation(Request r)
        {
            var u = Need(r);
            var code = (string)r.Body["support_code"];
            var support = this.Seed.others.FirstOrDefault(x => !string.IsNullOrEmpty(code) && (string)x["support_code"] == code);
            return this.Prepare(u, (string)r.Body["stage_key"], !((bool?)r.Body["return_battle_flag"] ?? false),
                this.DeckMembers(u, (int?)r.Body["deck_id"] ?? 0, 1).ToList(), support);
        }

        JObject PreparationMultiPlay(Request r)
        {
            var u = Need(r);
            var players = (r.Body["multi_play_user_infos"] as JArray ?? new JArray()).ToList();
            var members = players.SelectMany((x, i) =>
                this.DeckMembers(this.Users.FirstOrDefault(y => y.uid == (string)x["uid"]) ?? u, (int?)x["deck_id"] ?? 0, i + 1)).ToList();
            return this.Prepare(u, (string)r.Body["stage_key"], true, members, null);
        }

        JObject Continue(Request r)
        {
            var u = Need(r);
            this.SpendStones(u, (string)r.Body["item_key"], "continue");
            return Obj("item_amount_infos", u.items);
        }

        JObject Result(Request r)
        {
            var u = Need(r);
            JObject preparation;
            if (!this.preparations.TryGetValue((int?)r.Body["stage_preparation_id"] ?? 0, out preparation))
            {
                throw BadRequest("No stage preparation " + r.Body["stage_preparation_id"] + ".");
            }
            var stageKey = (string)preparation["stage_key"];
            var stage = this.Stage(stageKey);
            var rewards = (JObject)stage["rewards"];
            bool first = !u.cleared_stages.Contains(stageKey);
            if (first)
            {
                u.cleared_stages.Add(stageKey);
            }
            u.tutorial_battle_complete = true;
            var drops = (JArray)rewards["drop_reward_item_infos"].DeepClone();
            var firstClear = (JArray)rewards["first_clear_reward_item_infos"].DeepClone();
            foreach (var drop in drops.Where(x => (bool)x["drop_flag"]))
            {
                this.Grant(u, drop["giftship_info"].ToObject<GiftshipInfo>());
            }
            foreach (var reward in firstClear)
            {
                reward["status"] = first ? "achieve" : "achieved";
                if (first)
                {
                    this.Grant(u, reward["giftship_info"].ToObject<GiftshipInfo>());
                }
            }
            int beforeRank = u.rank, beforeExp = u.exp, exp = (int)stage["exp"];
            u.exp += exp;
            u.rank = this.Seed.static_data["user_rank_infos"].Where(x => (int)x["exp"] <= u.exp).Select(x => (int)x["rank"]).DefaultIfEmpty(u.rank).Max();
            var gift = this.Seed.rankup_gift.ToObject<GiftshipInfo>();
            gift.amount *= Math.Max(0, u.rank - beforeRank);
            this.Grant(u, gift);
            var rankup = Obj("recovery_time_left_stamina", 0, "before_max_friend", u.max_friend, "max_friend", u.max_friend,
                "before_current_stamina", u.current_stamina, "current_stamina", u.current_stamina, "before_max_stamina", u.max_stamina, "max_stamina", u.max_stamina,
                "before_rank", beforeRank, "rank", u.rank, "before_exp_current", beforeExp, "exp_current", u.exp, "exp_begin", this.RankExp(u.rank),
                "exp_end", this.RankExp(u.rank + 1), "giftship_info", gift);
            var supportId = (int)preparation["support_user_id"];
            var tokkou = Obj("item_key", "", "amount_infos", new JArray(), "tokkou_infos", new JArray(), "leverage", 0.0, "amount_base", 0, "amount_plus", 0);
            return Obj("stage_name", stage["name"], "drop_reward_item_infos", drops, "submission_reward_item_infos", rewards["submission_reward_item_infos"],
                "first_clear_reward_item_infos", firstClear, "multi_play_reward_infos", new JArray(), "reward_exp", exp, "rankup_infos", new[] { rankup },
                "support_user_infos", this.Seed.others.Where(x => supportId != 0 && (int)x["user_id"] == supportId).Select(x => this.SupportUser(u, x)),
                "item_amount_infos", u.items, "user_character_infos", u.characters, "friend_num", u.friend_ids.Count,
                "event_item_tokkou_info", tokkou, "event_battle_point_tokkou_info", tokkou);
        }

        // ---- characters (fireball) ----

        static IEnumerable<int> Ids(JToken ids)
        {
            return (ids as JArray ?? new JArray()).Select(x => (int)x);
        }

        UserCharacterInfo Owned(UserState u, JToken id)
        {
            var c = u.Character((int?)id ?? 0);
            if (c == null)
            {
                throw NotFound("No character " + id + " in the box.");
            }
            return c;
        }

        JObject DeckMember(Request r)
        {
            var u = Need(r);
            var deck = u.decks.FirstOrDefault(x => x.id == ((int?)r.Body["id"] ?? 0));
            if (deck == null)
            {
                throw NotFound("No deck " + r.Body["id"] + ".");
            }
            deck.user_character_info_ids = Ids(r.Body["user_character_info_ids"]).ToArray();
            return Obj("deck_info", deck);
        }

        JObject Combine(Request r)
        {
            var u = Need(r);
            var baseCharacter = this.Owned(u, r.Body["based_acardship_id"]);
            var materials = Ids(r.Body["selected_ids"]).Select(x => u.Character(x)).Where(x => x != null && x != baseCharacter).ToList();
            baseCharacter.exp += materials.Sum(x => x.obtain_exp);
            var rarity = this.Seed.Master("official_rarity_infos", (string)this.Seed.Master("character_infos", baseCharacter.character_key)["official_rarity_key"]);
            int before = baseCharacter.level;
            baseCharacter.level = this.Seed.static_data["character_level_infos"].Where(x => (int)x["exp"] <= baseCharacter.exp)
                .Select(x => (int)x["level"]).DefaultIfEmpty(1).Max();
            baseCharacter.level = Math.Min(baseCharacter.level, (int)rarity["level_max"]);
            // A material of the base's family opens one more potential of its role (the client marks it so), up to their count.
            var master = this.Seed.Master("character_infos", baseCharacter.character_key);
            var role = (string)this.Seed.Master("job_infos", (string)master["job_key"])["role_key"];
            baseCharacter.potential_level = Math.Min(this.Seed.static_data["potential_infos"].Count(x => (string)x["role_key"] == role), baseCharacter.potential_level +
                materials.Count(x => (string)this.Seed.Master("character_infos", x.character_key)["family_key"] == (string)master["family_key"]));
            // One status a level gained: the level and what its stats add (the client adds them to the base's).
            var levelUps = Enumerable.Range(before + 1, Math.Max(0, baseCharacter.level - before)).Select(x => new JObject(new JProperty("level", x),
                new[] { "hit_point", "physical_attack", "magic_attack", "physical_defense", "magic_defense" }.Select(y => new JProperty(y, Stat(master, y, x) - Stat(master, y, x - 1))))).ToList();
            this.AtLevel(baseCharacter).updated_times = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            this.RemoveCharacters(u, materials.Select(x => x.id));
            return Obj("combine_result_type", "great", "magnification", 1.0, "exp_end", baseCharacter.exp, "potential_level_end", baseCharacter.potential_level,
                "level_up_status_infos", levelUps, "user_character_infos", u.characters);
        }

        JObject JobChange(Request r)
        {
            var u = Need(r);
            var c = this.Owned(u, r.Body["based_acardship_id"]);
            var next = this.Seed.Master("character_infos", (string)r.Body["next_character_key"]);
            if (next == null)
            {
                throw BadRequest("No character " + r.Body["next_character_key"] + ".");
            }
            var material = ((JArray)this.Seed.static_data["job_change_material_infos"]).OfType<JObject>()
                .FirstOrDefault(x => (string)x["job_key"] == (string)next["job_key"] && (string)x["official_rarity_key"] == (string)next["official_rarity_key"]);
            var cost = material == null ? new object[0] : new[] { "proof", "crystal", "book", "jewel" }
                .SelectMany(x => new object[] { (string)material[x + "_item_key"], (int)material[x + "_item_amount"] }).ToArray();
            if ((string)r.Body["dry_run"] == "true")
            {
                var copy = u.Clone();
                this.Spend(copy, cost);
                return Obj("user_character_infos", u.characters, "item_amount_infos", u.items);
            }
            this.Spend(u, cost);
            // The tutorial's last request: its job change, after the tutorial mission's reward.
            u.tutorial_complete = u.tutorial_complete || u.missions.Any(x => x.mission_key == this.Seed.Config("tutorial_mission_key") && x.collected_flag);
            c.character_key = (string)next["key"];
            c.level = 1;
            c.exp = 0;
            this.AtLevel(c).updated_times = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return Obj("user_character_infos", u.characters, "item_amount_infos", u.items);
        }

        JObject DiscardSell(Request r)
        {
            var u = Need(r);
            var sold = Ids(r.Body["selected_ids"]).Select(x => u.Character(x)).Where(x => x != null).ToList();
            foreach (var c in sold)
            {
                var master = this.Seed.Master("character_infos", c.character_key);
                foreach (var medal in new[] { "gold", "silver", "bronze" })
                {
                    u.AddItem(this.Seed.Config("medal_" + medal + "_item_key"), (int)master["material_medal_" + medal]);
                }
            }
            this.RemoveCharacters(u, sold.Select(x => x.id));
            return Obj("user_character_infos", u.characters);
        }

        JObject Lock(Request r, bool locked)
        {
            this.Owned(Need(r), r.Match.Groups["id"].Value).lock_flag = locked;
            return new JObject();
        }

        // ---- medal shop ----

        /// <summary>The event medal shops, each with its own schedules and the user's exchange counts.</summary>
        IEnumerable<JObject> MedalShopEvents(UserState u)
        {
            return this.Seed.medal_shop_events.Select(x =>
            {
                var e = (JObject)x.DeepClone();
                e["medal_shop_schedules"] = J(this.Schedules(u, (string)x["key"]));
                return e;
            }).ToList();
        }

        /// <summary>The schedules of the medal shop, or of the event medal shop <paramref name="eventKey"/>, with the user's exchange counts.</summary>
        IEnumerable<JObject> Schedules(UserState u, string eventKey = null)
        {
            var shop = string.IsNullOrEmpty(eventKey) ? this.Seed.medal_shop : this.Seed.medal_shop_events.Where(x => (string)x["key"] == eventKey)
                .SelectMany(x => x["medal_shop_schedules"].OfType<JObject>()).ToList();
            if (!string.IsNullOrEmpty(eventKey) && shop.Count == 0)
            {
                throw NotFound("No event medal shop " + eventKey + ".");
            }
            return shop.Select(x =>
            {
                var s = (JObject)x.DeepClone();
                int count;
                u.medal_exchanges.TryGetValue((int)x["id"], out count);
                s["exchange_count"] = count;
                return s;
            }).ToList();
        }

        JObject MedalExchange(Request r)
        {
            var u = Need(r);
            var eventKey = (string)r.Body["event_key"];
            var exchanges = (r.Body["exchange_params"] as JArray ?? new JArray()).Select(x =>
            {
                var schedule = this.Schedules(u, eventKey).FirstOrDefault(y => (int)y["id"] == (int)x["id"]);
                if (schedule == null)
                {
                    throw NotFound("No medal shop product " + x["id"] + ".");
                }
                int amount = (int)x["amount"];
                if ((int)schedule["exchange_max"] > 0 && (int)schedule["exchange_count"] + amount > (int)schedule["exchange_max"])
                {
                    throw BadRequest("Cannot exchange that many.");
                }
                return new { schedule, amount };
            }).ToList();
            var cost = exchanges.GroupBy(x => (string)x.schedule["target_item_key"])
                .SelectMany(x => new object[] { x.Key, x.Sum(y => (int)y.schedule["cost"] * y.amount) }).ToArray();
            this.Spend(u, cost);
            foreach (var x in exchanges)
            {
                int id = (int)x.schedule["id"], count;
                u.medal_exchanges.TryGetValue(id, out count);
                u.medal_exchanges[id] = count + x.amount;
                var gift = x.schedule["giftship_info"].ToObject<GiftshipInfo>();
                gift.amount *= x.amount;
                u.letters.Add(new UserLetter
                {
                    id = u.letters.Select(y => y.id).DefaultIfEmpty(0).Max() + 1, title = "Medal exchange", giftship_info = gift, end_time = FarFuture,
                });
            }
            return Obj("item_amount_infos", u.items, "user_letters", u.letters, "medal_shop_schedules", this.Schedules(u, eventKey), "event_flag", !string.IsNullOrEmpty(eventKey));
        }

        // ---- profile ----

        JObject Profile(Request r)
        {
            var u = Need(r);
            if (!string.IsNullOrEmpty((string)r.Body["name"]))
            {
                u.name = (string)r.Body["name"];
            }
            if (!string.IsNullOrEmpty((string)r.Body["comment"]))
            {
                u.comment = (string)r.Body["comment"];
            }
            return Obj("name", u.name, "comment", u.comment);
        }

        JObject StaminaRecovery(Request r)
        {
            var u = Need(r);
            this.SpendStones(u, (string)r.Body["item_key"], "stamina_recovery");
            u.current_stamina = Math.Max(u.current_stamina, u.max_stamina);
            return Obj("current_stamina", u.current_stamina, "item_amount_infos", u.items);
        }

        JObject ExpandCharacterBox(Request r)
        {
            var u = Need(r);
            this.SpendStones(u, (string)r.Body["item_key"], "expand_character_box");
            u.max_character += (int)this.Seed.GameConfig["expand_character_box_once_num"];
            return Obj("max_character", u.max_character, "item_amount_infos", u.items);
        }

        JObject ExpandFriendBox(Request r)
        {
            var u = Need(r);
            this.SpendStones(u, (string)r.Body["item_key"], "expand_friend_box");
            int more = (int)this.Seed.GameConfig["expand_friend_box_once_num"];
            u.max_friend += more;
            u.max_expand_friend_box += more;
            return Obj("max_friend", u.max_friend, "item_amount_infos", u.items);
        }

        // ---- friends ----

        /// <summary>The user <paramref name="userId"/>: one of the seed's other users or a registered one.</summary>
        JObject Other(int userId)
        {
            var other = this.Seed.others.Concat(this.Users.Select(AsOther)).FirstOrDefault(x => (int)x["user_id"] == userId);
            if (other == null)
            {
                throw NotFound("No user " + userId + ".");
            }
            return other;
        }

        /// <summary>A registered user as the others' rows show it, its first deck's leader as its support character.</summary>
        static JObject AsOther(UserState v)
        {
            var leader = v.Character(v.decks.Select(x => x.user_character_info_ids.FirstOrDefault()).FirstOrDefault()) ?? v.characters.FirstOrDefault();
            return Obj("user_id", v.user_id, "search_number", v.search_number, "name", v.name, "rank", v.rank, "last_accessed_at", DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                "comment", v.comment, "equipment_key", "", "support_code", "U" + v.user_id, "friend_point", 10,
                "support_character", leader == null ? null : Without(JObject.FromObject(leader), "id", "lock_flag", "obtain_exp", "created_times", "updated_times"));
        }

        /// <summary>The registered user <paramref name="userId"/>, or null for one of the seed's others.</summary>
        UserState Registered(int userId)
        {
            return this.Users.FirstOrDefault(x => x.user_id == userId);
        }

        int FriendId(Request r)
        {
            return (int)this.Other((int?)r.Body["friend_user_id"] ?? 0)["user_id"];
        }

        static JObject Candidate(JObject other)
        {
            var o = Pick(other, "search_number", "name", "rank", "last_accessed_at", "comment", "equipment_key", "support_character");
            o.AddFirst(new JProperty("from_user_id", other["user_id"]));
            return o;
        }

        static JObject FriendShip(UserState u, JObject other)
        {
            var o = Pick(other, "search_number", "name", "rank", "last_accessed_at", "comment", "equipment_key");
            o.AddFirst(new JProperty("friend_user_id", other["user_id"]));
            o["favorite_flag"] = u.favorite_ids.Contains((int)other["user_id"]);
            o["support_character"] = J(other["support_character"]);
            return o;
        }

        JObject SupportUser(UserState u, JObject other)
        {
            var o = Pick(other, "support_code", "user_id", "name", "rank", "last_accessed_at", "comment", "equipment_key");
            o["friend_flag"] = u.friend_ids.Contains((int)other["user_id"]);
            o["favorite_flag"] = u.favorite_ids.Contains((int)other["user_id"]);
            o["friend_point"] = J(other["friend_point"]);
            o["support_character"] = J(other["support_character"]);
            return o;
        }

        JObject Friendships(Request r)
        {
            var u = Need(r);
            return Obj("friendship_infos", u.friend_ids.Select(x => FriendShip(u, this.Other(x))), "friend_request_oshirase_num", u.request_from_ids.Count,
                "friend_approve_oshirase_num", 0);
        }

        JObject Friendship(Request r, Action<UserState> change)
        {
            var u = Need(r);
            if (!u.friend_ids.Contains(this.FriendId(r)))
            {
                throw NotFound("User " + r.Body["friend_user_id"] + " is not a friend.");
            }
            change(u);
            return new JObject();
        }

        JObject FriendRequestPost(Request r)
        {
            var u = Need(r);
            int id = (int)this.Other((int?)r.Body["to_user_id"] ?? 0)["user_id"];
            if (u.friend_ids.Contains(id))
            {
                throw BadRequest("You are friends already.");
            }
            if (!u.sent_request_ids.Contains(id))
            {
                u.sent_request_ids.Add(id);
            }
            var other = this.Registered(id);
            if (other != null && !other.request_from_ids.Contains(u.user_id))
            {
                other.request_from_ids.Add(u.user_id);
            }
            return new JObject();
        }

        void Reject(UserState u, int fromId)
        {
            u.request_from_ids.Remove(fromId);
            var other = this.Registered(fromId);
            if (other != null)
            {
                other.sent_request_ids.Remove(u.user_id);
            }
        }

        JObject FriendRequestApply(Request r)
        {
            var u = Need(r);
            var other = this.Other((int?)r.Body["from_user_id"] ?? 0);
            int id = (int)other["user_id"];
            if (!u.request_from_ids.Remove(id))
            {
                throw NotFound("No friend request from user " + id + ".");
            }
            if (!u.friend_ids.Contains(id))
            {
                u.friend_ids.Add(id);
            }
            var registered = this.Registered(id);
            if (registered != null)
            {
                registered.sent_request_ids.Remove(u.user_id);
                if (!registered.friend_ids.Contains(u.user_id))
                {
                    registered.friend_ids.Add(u.user_id);
                }
            }
            return Obj("friendship_info", FriendShip(u, other));
        }

        JObject UserSearch(Request r)
        {
            Need(r);
            var other = this.Seed.others.Concat(this.Users.Select(AsOther)).FirstOrDefault(x => x["search_number"].ToString() == r.Match.Groups["number"].Value);
            if (other == null)
            {
                throw NotFound("No user has the number " + r.Match.Groups["number"].Value + ".");
            }
            return Obj("friend_candidate_info", Candidate(other));
        }
    }
}
