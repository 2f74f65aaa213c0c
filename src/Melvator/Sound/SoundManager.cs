/*
 * Plays one background track and overlapping effect sounds through a single manager. The manager
 * is created on first access and survives scene loads. A temporary or play-once track records the
 * track it replaces, so the earlier track can resume later. Effects can come from a small pool of
 * extra sources, and one pooled effect can hold the background volume down while it plays. Every
 * clip is loaded under "Sound/" by name, either at once or asynchronously, and Update polls each
 * frame to undo the volume drop and to return from a play-once track.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.Sound
{
    /// <summary>
    /// BGM と効果音を鳴らす. 音は AssetLoader から "Sound/{名前}" で読む.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// IsDefaultBGM compares the current track against this name.
        /// </summary>
        const string DefaultBGM = "bgm_a001_farm.ogg";
        /// <summary>
        /// At most this many pooled sounds play at the same time.
        /// </summary>
        const int SoundPoolCount = 8;
        /// <summary>
        /// Applies both when a lowering effect starts and to any track that starts while that
        /// effect is still playing.
        /// </summary>
        const float VeryLowBGMVolume = 0.1f;

        static SoundManager _instance;

        public static SoundManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var obj = new GameObject("SoundManager");
                    // Keeps the manager and its pooled children alive across scene loads.
                    DontDestroyOnLoad(obj);
                    // AddComponent runs Awake immediately, so both audio sources exist before the
                    // first caller gets the instance.
                    _instance = obj.AddComponent<SoundManager>();
                }
                return _instance;
            }
        }

        AudioSource bgmSource;
        AudioSource effectSource;
        readonly List<SoundPoolObject> soundPool = new List<SoundPoolObject>();

        /// <summary>
        /// Set as soon as a track is requested, before its clip loads, so a late-finishing load can
        /// tell it is stale.
        /// </summary>
        string currentBGM;
        // 一時 BGM の前に鳴っていた BGM
        string originalBGM;
        /// <summary>
        /// Playback position of the replaced track, taken when the first temporary track starts.
        /// </summary>
        float originalBGMTime;
        bool continueOriginalTime;
        // 一度だけ鳴らす BGM が終わったら元の BGM に戻す
        bool returnAfterOnce;
        // 効果音が終わるまで BGM の音量を下げている
        AudioSource loweringSource;

        /// <summary>
        /// True only when the default track was requested and no temporary or play-once track is
        /// waiting to return.
        /// </summary>
        public bool IsDefaultBGM { get { return currentBGM == DefaultBGM && originalBGM == null; } }

        void Awake()
        {
            bgmSource = gameObject.AddComponent<AudioSource>();
            effectSource = gameObject.AddComponent<AudioSource>();
        }

        public void InitSoundPoolList()
        {
            // Calling it again does nothing, so each play method calls it first.
            if (soundPool.Count > 0)
                return;

            for (int i = 0; i < SoundPoolCount; i++)
            {
                var obj = new GameObject("SoundPool" + i);
                obj.transform.parent = transform;
                var pool = obj.AddComponent<SoundPoolObject>();
                pool.audiosource = obj.AddComponent<AudioSource>();
                soundPool.Add(pool);
            }
        }

        public void PlayDefaultBGM()
        {
            // Clearing these means Update will not later switch back to a track the default
            // replaced.
            originalBGM = null;
            returnAfterOnce = false;
            PlaySound(DefaultBGM, SoundType.E_BGM_TYPE, null, 1f, true);
        }

        public void PlaySound(string soundName, SoundType type = SoundType.E_EFFECT_TYPE, object owner = null,
            float defaultVolume = 1f, bool isLooping = false, bool ignoreIfPlaying = false, bool isUI = false, bool requestSync = false)
        {
            if (string.IsNullOrEmpty(soundName))
                return;

            AudioSource source = type == SoundType.E_BGM_TYPE ? bgmSource : effectSource;
            // This works because each loaded clip is renamed to its request name, which happens in
            // the load callback below.
            if (ignoreIfPlaying && source.isPlaying && source.clip != null && source.clip.name == soundName)
                return;

            if (type == SoundType.E_BGM_TYPE)
                currentBGM = soundName;

            Load(soundName, requestSync, clip => {
                if (clip == null)
                    return;
                clip.name = soundName;
                if (type == SoundType.E_BGM_TYPE)
                {
                    // Drops stale loads. If track A is requested and then track B, and A finishes
                    // loading last, currentBGM is B, so A is ignored.
                    if (currentBGM != soundName)
                        return;
                    source.clip = clip;
                    source.loop = isLooping;
                    source.volume = loweringSource != null ? VeryLowBGMVolume : defaultVolume;
                    source.Play();
                }
                else
                {
                    // Effects share one source and may overlap. isLooping has no effect here.
                    source.PlayOneShot(clip, defaultVolume);
                }
            });
        }

        // 空いているプールがなければ null を返す (呼び出し側は PlaySound で鳴らす)
        public SoundPoolObject PlaySoundByPool(string soundName)
        {
            InitSoundPoolList();
            // Takes the first pooled source that is not playing. The caller gets the slot even
            // while its clip is still loading.
            SoundPoolObject pool = soundPool.Find(x => !x.audiosource.isPlaying);
            if (pool == null)
                return null;
            Load(soundName, false, clip => {
                if (clip == null)
                    return;
                pool.audiosource.clip = clip;
                pool.audiosource.loop = false;
                pool.audiosource.Play();
            });
            return pool;
        }

        public void PlayEffectSoundWithSettingBGMVolumeVeryLow(string soundName)
        {
            InitSoundPoolList();
            // When every slot is busy, slot 0 is reused and its current sound is cut off.
            SoundPoolObject pool = soundPool.Find(x => !x.audiosource.isPlaying) ?? soundPool[0];
            Load(soundName, false, clip => {
                if (clip == null)
                    return;
                pool.audiosource.clip = clip;
                pool.audiosource.loop = false;
                pool.audiosource.Play();
                // The volume drops only once the clip has loaded and started. Update restores it
                // when this source stops.
                loweringSource = pool.audiosource;
                bgmSource.volume = VeryLowBGMVolume;
            });
        }

        public void ChangeTemporaryBGM(string soundName, bool isLooping, bool continueOriginalTime)
        {
            // Only the first temporary track records the original. After farm, then A, then B,
            // stopping returns to farm and not to A.
            if (originalBGM == null)
            {
                originalBGM = currentBGM;
                originalBGMTime = bgmSource.time;
            }
            this.continueOriginalTime = continueOriginalTime;
            // Cancels any pending return from an earlier play-once track, so Update does not
            // switch away from this one.
            returnAfterOnce = false;
            PlaySound(soundName, SoundType.E_BGM_TYPE, null, 1f, isLooping);
        }

        public void StopTemporaryBGMAndContinueOriginal()
        {
            if (originalBGM == null)
                return;

            string bgm = originalBGM;
            float time = continueOriginalTime ? originalBGMTime : 0f;
            // Cleared before playing so IsDefaultBGM reflects the restored track.
            originalBGM = null;
            // The synchronous load assigns and starts the clip before the next line, so the
            // restored position applies to the right clip.
            PlaySound(bgm, SoundType.E_BGM_TYPE, null, 1f, true, false, false, true);
            bgmSource.time = time;
        }

        public void PlayBGMOnce(string soundName, bool returnToOriginal)
        {
            if (originalBGM == null)
            {
                originalBGM = currentBGM;
                originalBGMTime = bgmSource.time;
            }
            continueOriginalTime = false;
            // The return always starts the original from 0 because continueOriginalTime is false
            // here.
            returnAfterOnce = returnToOriginal;
            // Not looped, so the track ends and Update can detect that it stopped.
            PlaySound(soundName, SoundType.E_BGM_TYPE, null, 1f, false);
        }

        void Update()
        {
            if (loweringSource != null && !loweringSource.isPlaying)
            {
                loweringSource = null;
                // Restores full volume, not the volume the track was started with.
                bgmSource.volume = 1f;
            }

            // Fires once the play-once track has stopped, then clears its flag so the return
            // happens only once.
            if (returnAfterOnce && bgmSource.clip != null && !bgmSource.isPlaying)
            {
                returnAfterOnce = false;
                StopTemporaryBGMAndContinueOriginal();
            }
        }

        void Load(string soundName, bool requestSync, System.Action<AudioClip> onLoaded)
        {
            string path = "Sound/" + soundName;
            if (requestSync)
                onLoaded(AssetLoader.Instance.Load<AudioClip>(path));
            else
                AssetLoader.Instance.LoadAsync<AudioClip>(path, onLoaded);
        }
    }
}
