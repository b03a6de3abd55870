/*
 * Loads sound effect clips once per path into a static cache and plays them on a pool of 16
 * AudioSources held by the SoundMgr singleton. Keys map to cached SoundData, and each play takes
 * the next source in turn, so a source is reused sixteen plays after its last use. Clips load from
 * disk when the file exists, else from Resources.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using UnityEngine;
using MelbeFen.ToolBase;

namespace MelbeFen.Sound
{
    public class SoundDataCache
    {
        static Dictionary<string, SoundData> mCache = new Dictionary<string, SoundData>();

        public static SoundData load(string path)
        {

            SoundData ret_data = null;

            // Failed loads are cached too, since SoundData.load always returns true.
            if (mCache.TryGetValue(path, out ret_data) == false)
            {
                ret_data = new SoundData();
                ret_data.load(path);
                mCache.Add(path, ret_data);
            }

            return ret_data;
        }
    }

    public class SoundData
    {
        AudioClip mAudioClip;

        public bool load(string path)
        {
            LogWindow.AddLog("Sound", "Load :" + path);
            if (File.Exists(path))
            {
                string url = "file:///" + Application.dataPath + "/../" + path;
                WWW www = new WWW(url);
                while(!www.isDone) {};
                LogWindow.AddLog("Sound", "Done. " + url);
                if (path.EndsWith(".ogg"))
                {
                    mAudioClip = www.GetAudioClip(false, false, AudioType.OGGVORBIS);
                }
                else
                {
                    mAudioClip = www.GetAudioClip(false, false);
                }
            }
            else
            {
                LogWindow.AddLog("Sound", "Load From Resources");
                string resourcesPath = Path.ChangeExtension(path, null);
                mAudioClip = Resources.Load(resourcesPath) as AudioClip;
            }
            return true;
        }

        public void play(AudioSource source)
        {
            // Play restarts the source with the new clip and cuts off whatever it was playing;
            // loop keeps the source's own setting.
            source.clip = mAudioClip;
            source.Play();
        }
    }

    public class SoundMgr : MonoBehaviour
    {
        List<AudioSource> mSourceList = new List<AudioSource>();
        
        const int cSourceNum = 16;

        float mVolume = 0.5f;

        Dictionary<string, SoundData> mSound = new Dictionary<string, SoundData>();

        int mCounter = 0;

        public static SoundMgr instance;

        public void setVolume(float volume)
        {
            mVolume = volume;

            foreach (var source in mSourceList)
            {
                source.volume = mVolume;
            }
        }

        void Awake()
        {
            // このクラスのシングルトンでない場合は破棄
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }

            for (int i = 0; i < cSourceNum; ++i)
            {
                mSourceList.Add(gameObject.AddComponent<AudioSource>());
            }

            // Applies the starting volume of 0.5 to all sixteen sources.
            setVolume(mVolume);
        }

        public AudioSource getAudioSource()
        {
            // Round robin: the counter starts at 0 and is incremented before use, so the first
            // call gets source 1 and the sixteenth gets source 0.
            return mSourceList[Interlocked.Increment(ref mCounter) % cSourceNum];
        }

        public void loadSound(string key, string path)
        {
            mSound[key] = SoundDataCache.load(path);
        }

        public void playSound(string key)
        {
            {
                // Unknown keys are ignored, so loadSound must run for a key before it plays.
                if (mSound.ContainsKey(key))
                {
                    mSound[key].play(getAudioSource());
                }
            }
        }
    }
}
