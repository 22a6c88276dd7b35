/*
 * Plays background music, jingles and sound effects from one singleton object, scaling each by a
 * volume level from 0 to 5 that indexes into SoundDefine.Volumes. Awake creates one AudioSource
 * for music, one for jingles and two for plain sound effects, and seeds both levels from
 * MonsumCache. Music changes always go through StopBgm, which runs PlayBgm's load-and-play step as
 * its completion. Fades are handed to iTween, which calls back by method name into
 * OnCompletePlayBgm or OnCompleteStopBgm. Battle effects are spawned from the "pool_sounds" pool
 * instead, with a time gap that throttles repeats of the same effect.
 */
using App.Common;
using App.Data.Cache;
using App.Define;
using App.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace App.Manager
{
    /// <summary>
    /// サウンドマネージャー
    /// </summary>
    public sealed class SoundManager : Singleton<SoundManager>
    {
        /// <summary>
        /// Levels are kept between 0 and 5 by VolumeNormalize and turned into real volumes only
        /// when a sound starts or the music level changes.
        /// </summary>
        private int _bgmVolumeLevel;
        private int _seVolumeLevel;

        /// <summary>
        /// Goes back to BGMType.None whenever music finishes stopping; PlayBgm compares against it
        /// to skip a request for the track already playing.
        /// </summary>
        private BGMType _currentBgm;

        private AudioSource bgmAudioSource;

        private AudioSource jingleAudioSource;

        /// <summary>
        /// Holds the channels PlaySe picks from by index; Awake fills it with two sources.
        /// </summary>
        private List<AudioSource> seAudioSources = new List<AudioSource> {};

        /// <summary>
        /// Completion callbacks are kept in fields because a fade finishes later through iTween,
        /// and only the most recent callback of each kind is kept.
        /// </summary>
        private System.Action completePlayBgmAction;

        private System.Action completeStopBgmAction;

        /// <summary>
        /// FormatToValidName deletes each of these strings from a sound name before it is turned
        /// into an enum member name.
        /// </summary>
        private static readonly string[] InvalidCharacters =
        {
            " ", "!", "\"", "#", "$",
            "%", "&", "\'", "(", ")",
            "-", "=", "^",  "~", "\\",
            "|", "[", "{",  "@", "`",
            "]", "}", ":",  "*", ";",
            "+", "/", "?",  ".", ">",
            ",", "<"
        };

        /// <summary>
        /// Together with the next field, lets PlayBattleSe drop a repeat of the same effect started
        /// within GAP_TIME_SOUND seconds.
        /// </summary>
        private SEType previousSoundPlayed;

        private float timePreviousSoundPlayed;

        public SoundManager()
        {  
        }

        public int BGMVolumeLevel
        {
            get
            {
                return _bgmVolumeLevel;
            }
            set
            {
                // Out-of-range values are clamped, e.g. 8 is stored as 5 and -2 as 0.
                _bgmVolumeLevel = VolumeNormalize(value);

                // Music that is stopped or paused keeps its old volume; the new level is used the
                // next time PlayBgm sets the volume.
                if (this.bgmAudioSource.isPlaying)
                {
                    bgmAudioSource.volume = SoundDefine.Volumes.ElementAt(_bgmVolumeLevel);
                }
            }
        }

        private float BGMVolume
        {
            get
            {
                return SoundDefine.Volumes.ElementAt(BGMVolumeLevel);
            }
        }

        public int SEVolumeLevel
        {
            get
            {
                return _seVolumeLevel;
            }
            set
            {
                _seVolumeLevel = VolumeNormalize(value);
            }
        }

        public BGMType CurrentBgm
        {
            get
            {
                return _currentBgm;
            }
            private set
            {
                _currentBgm = value;
            }
        }

        private float SEVolume
        {
            get
            {
                return SoundDefine.Volumes.ElementAt(SEVolumeLevel);
            }
        }

        /// <summary>
        /// Calls the singleton base first, then adds the sources that every play method uses, so no
        /// sound can be played before this runs.
        /// </summary>
        private void Awake()
        {
            base.Awake();

            this.bgmAudioSource = gameObject.AddComponent<AudioSource>();
            this.bgmAudioSource.loop = true;
            this.bgmAudioSource.playOnAwake = false;

            this.jingleAudioSource = gameObject.AddComponent<AudioSource>();
            this.bgmAudioSource.loop = true;
            this.bgmAudioSource.playOnAwake = false;

            // Range(1, 2) yields two items, so exactly two sound effect sources exist and PlaySe
            // accepts channel 0 or 1.
            Enumerable.Range(1, 2).ForEach(_ =>
            {
                var seAs = gameObject.AddComponent<AudioSource>();
                seAs.loop = false;
                seAs.playOnAwake = false;

                seAudioSources.Add(seAs);
            });

            // Cached levels are copied straight into the fields without going through
            // VolumeNormalize.
            _bgmVolumeLevel = MonsumCache.BGMVolumeLevel;
            _seVolumeLevel = MonsumCache.SEVolumeLevel;
        }

        /// <summary>
        /// Limits a level to the 0 to 5 range used to index SoundDefine.Volumes.
        /// </summary>
        private int VolumeNormalize(int volume)
        {
            if (5 < volume)
            {
                return 5;
            }

            if (0 > volume)
            {
                return 0;
            }

            return volume;
        }

        public void PlayBgm(BGMType bgm, float fadeOutTime = 0f, float fadeInTime = 0f, System.Action completion = null)
        {
            // Requesting the current track changes nothing and the completion callback is not
            // invoked.
            if (this.CurrentBgm == bgm)
            {
                return;
            }

            // The fade-out time is used only when a track is current; with BGMType.None, StopBgm
            // finishes at once and runs the lambda immediately.
            StopBgm(this.CurrentBgm != BGMType.None ? fadeOutTime : 0f, () =>
            {
                this.completePlayBgmAction = completion;

                // Runs after OnCompleteStopBgm has set CurrentBgm to None, so this assignment is
                // the one that remains.
                this.CurrentBgm = bgm;
                this.bgmAudioSource.clip = Resources.Load<AudioClip>(Define.Resource.DirectoryPath.BGM.StringValue() + bgm.StringValue());
                this.bgmAudioSource.loop = true;

                // With no fade-in the track starts at full level and the completion fires right
                // away; otherwise it fires when the iTween fade ends.
                if (fadeInTime == 0f)
                {
                    this.bgmAudioSource.volume = this.BGMVolume;
                    this.bgmAudioSource.Play();
                    OnCompletePlayBgm();
                }
                else
                {
                    BgmAudioTo(true, fadeInTime);
                }
            });
        }

        public void PauseBgm()
        {
            bgmAudioSource.Pause();
        }

        public void UnPauseBgm()
        {
            bgmAudioSource.UnPause();
        }

        /// <summary>
        /// Every path ends in OnCompleteStopBgm, either at once or when the fade-out tween
        /// completes.
        /// </summary>
        public void StopBgm(float fadeOutTime = 0f, System.Action completion = null)
        {
            // Stored before branching so that the immediate and the faded paths both see it; a
            // second call during a fade replaces the first callback.
            this.completeStopBgmAction = completion;

            if (this.CurrentBgm == BGMType.None) // 音楽を止めるだけのケース
            {
                OnCompleteStopBgm();
            }
            else if (fadeOutTime == 0f)
            {
                this.bgmAudioSource.Stop();
                OnCompleteStopBgm();
            }
            else
            {
                BgmAudioTo(false, fadeOutTime);
            }
        }

        /// <summary>
        /// For play, the source starts silent and is tweened up to BGMVolume; for stop, it is
        /// tweened down to 0 from its current volume.
        /// </summary>
        private void BgmAudioTo(bool play, float time)
        {
            if (play)
            {
                bgmAudioSource.volume = 0f;
                this.bgmAudioSource.Play();
            }

            // iTween reaches the completion methods by sending these method names to this
            // gameObject, so renaming either private handler breaks the callback.
            var hash = new Hashtable
            {
                { "audiosource", this.bgmAudioSource },
                { "volume", play ? BGMVolume : 0f},
                { "time", time},
                { "oncompletetarget", gameObject},
                { "oncompleteparams", play ? "OnCompletePlayBgm" : "OnCompleteStopBgm" },
                { "oncomplete", play ? "OnCompletePlayBgm" : "OnCompleteStopBgm"},
            };

            iTween.AudioTo(gameObject, hash);
        }

        private void OnCompletePlayBgm()
        {
            if (this.completePlayBgmAction != null)
            {
                this.completePlayBgmAction();
            }
        }

        /// <summary>
        /// Stops the source even after a fade, so a faded-out track does not keep playing silently,
        /// then clears CurrentBgm before invoking the stored callback.
        /// </summary>
        private void OnCompleteStopBgm()
        {
            this.bgmAudioSource.Stop();
            this.CurrentBgm = BGMType.None;

            if (this.completeStopBgmAction != null)
            {
                this.completeStopBgmAction();
            }
        }

        public void PlayJingle(JingleType jingle)
        {
            this.jingleAudioSource.clip = Resources.Load<AudioClip>(Define.Resource.DirectoryPath.Jingle.StringValue() + jingle.StringValue());
            this.jingleAudioSource.volume = SEVolume;
            this.jingleAudioSource.Play();
        }

        public void PlaySe(SEType se, int channel = 0)
        {
            // ElementAt throws ArgumentOutOfRangeException for a channel outside 0 to 1; playing
            // on a busy channel cuts off its previous clip.
            var as_ = this.seAudioSources.ElementAt(channel);
            as_.clip = Resources.Load<AudioClip>(Define.Resource.DirectoryPath.SE.StringValue() + se.StringValue());
            as_.volume = SEVolume;
            as_.Play();
        }

        /// <summary>
        /// Returns null for SEType.None or for a throttled repeat; otherwise returns the spawned
        /// transform so the caller can stop or fade it later.
        /// </summary>
        public Transform PlayBattleSe(SEType se, bool loop = false)
        {
            if (se == SEType.None ||
                (se == this.previousSoundPlayed && Time.time - this.timePreviousSoundPlayed < Define.Battle.BattleConstants.GAP_TIME_SOUND))
            {
                return null;
            }

            // The effect's StringValue is used as the name of the prefab to spawn from the
            // "pool_sounds" pool.
            var transformPlay = PathologicalGames.PoolManager.Pools["pool_sounds"].Spawn(se.StringValue());
            transformPlay.GetComponent<AudioSource>().volume = this.SEVolume;
            transformPlay.GetComponent<AudioSource>().loop = loop;

            previousSoundPlayed = se;
            timePreviousSoundPlayed = Time.time;

            return transformPlay;
        }

        /// <summary>
        /// Removes the listed characters, splits on underscores and upper-cases the first letter of
        /// each part, e.g. "hit_small-01" becomes "hitsmall01" after removal and then "Hitsmall01".
        /// </summary>
        private static string FormatToValidName(string str)
        {
            Array.ForEach(InvalidCharacters, c => { str = str.Replace(c, string.Empty); });

            var parts = str.Split('_');
            var ret = string.Empty;
            parts.ForEach(x => ret += x[0].ToString().ToUpper() + x.Substring(1));

            return ret;
        }

        /// <summary>
        /// Enum.Parse throws ArgumentException if the formatted name matches no SEType member.
        /// </summary>
        public Transform PlayBattleSe(string se, bool loop = false)
        {
            SEType seShow = (SEType)Enum.Parse(typeof(SEType), FormatToValidName(se));
            return PlayBattleSe(seShow, loop);
        }

        public void StopBattleSe(Transform se)
        {
            PathologicalGames.PoolManager.Pools["pool_sounds"].Despawn(se);
        }

        /// <summary>
        /// Only tweens the volume of the given sound; the object stays spawned until StopBattleSe
        /// despawns it.
        /// </summary>
        public void FadeOutSe(Transform sound, float timeFadeOut = 0.25f, float volume = 0)
        {
            var hash = new Hashtable
            {
                { "volume", volume},
                { "time", timeFadeOut},
            };

            iTween.AudioTo(sound.gameObject, hash);
        }

        /// <summary>
        /// Skips the effect when an instance with the same name is still active in "pool_sounds",
        /// which keeps a looping sound from stacking.
        /// </summary>
        public Transform PlayBattleSeControlLoop(SEType se, bool loop = false)
        {
            if (se == SEType.None
                || MasterController.Instance.prefabPoolController.PoolHasActivePrefab(se.StringValue(), "pool_sounds"))
            {
                return null;
            }
            return PlayBattleSe(se, loop);
        }

        public void PlayBattleSeControlLoop(string se)
        {
            SEType seShow = (SEType)Enum.Parse(typeof(SEType), FormatToValidName(se));
            PlayBattleSeControlLoop(seShow, false);
        }

        /// <summary>
        /// Tries each integer from 0 up to the number of BGMType names as a BGMType and returns the
        /// first whose StringValue equals value; with no match, the value from the last iteration
        /// is returned.
        /// </summary>
        public BGMType CastStringToBGM(string value)
        {
            var length = Enum.GetNames(typeof(BGMType)).Length;

            var bgm = BGMType.B1000Normal;

            for (int i =0 ; i< length; i++)
            {
                bgm = ((BGMType)i);
                if (value == bgm.StringValue())
                {
                    return bgm;
                }
            }
            return bgm;
        }
    }
}
