/*
 * Loads background music clips, caches them by path, and plays them looping on track 0 of three
 * sources. BgmMgr maps keys to BgmData through the static BgmDataCache, so two keys with one path
 * share a clip, and cached clips outlive scenes and managers. BgmData reads the clip from disk
 * when the file exists, otherwise from Resources.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using MelbeFen.ToolBase;

namespace MelbeFen.Sound
{
    public class BgmDataCache
    {
        static Dictionary<string, BgmData> mCache = new Dictionary<string, BgmData>();

        public static BgmData load(string path)
        {
            BgmData ret_data = null;

            // A path is cached after its first load even if no clip was found, and later calls
            // return that entry without loading again.
            if (mCache.TryGetValue(path, out ret_data) == false)
            {
                ret_data = new BgmData();
                ret_data.load(path);
                mCache.Add(path, ret_data);
            }

            return ret_data;
        }
    }

    public class BgmData
    {
        AudioClip mAudioClip;

        public bool load(string path)
        {
            LogWindow.AddLog("Bgm", "Load :" + path);
            if (File.Exists(path))
            {
                // File.Exists resolves path against the working directory, while this URL resolves
                // it from the folder above Application.dataPath.
                string url = "file:///" + Application.dataPath + "/../" + path;
                WWW www = new WWW(url);
                while (!www.isDone) { };
                LogWindow.AddLog("Bgm", "Done. " + url);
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
                LogWindow.AddLog("Bgm", "Load From Resources");
                // Resources.Load takes paths without an extension: "Bgm/title.ogg" becomes
                // "Bgm/title".
                string resourcesPath = Path.ChangeExtension(path, null);
                mAudioClip = Resources.Load(resourcesPath) as AudioClip;
            }
            return true;
        }

        public void play(AudioSource source)
        {
            source.clip = mAudioClip;
            source.loop = true;
            source.Play();
        }

        public void stop(AudioSource source)
        {
            source.Stop();
        }
    }

    public class BgmMgr : MonoBehaviour
    {
        List<AudioSource> mSourceList = new List<AudioSource>();

        const int cSourceNum = 3;

        float mVolume = 0.5f;

        Dictionary<string, BgmData> mBgm = new Dictionary<string, BgmData>();

        public static BgmMgr instance;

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

            // Applies the starting volume of 0.5 to the new sources; later setVolume calls update
            // all of them.
            setVolume(mVolume);
        }

        public AudioSource getAudioSource(int track=0)
        {
            // track must be 0, 1 or 2, the sources made in Awake.
            return mSourceList[track];
        }

        public void loadSound(string key, string path)
        {
            mBgm[key] = BgmDataCache.load(path);
        }

        public void playSound(string key)
        {
            {
                if (mBgm.ContainsKey(key))
                {
                    // Every key plays on track 0, so starting one BGM replaces the clip of the one
                    // before.
                    mBgm[key].play(getAudioSource(0));
                }
            }
        }

        public void stopSound(string key)
        {
            {
                if (mBgm.ContainsKey(key))
                {
                    // Stops track 0 whatever it holds, even a clip started under another key.
                    mBgm[key].stop(getAudioSource(0));
                }
            }
        }
    }
}
