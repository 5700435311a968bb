/*
 * Keeps process-wide lookup tables of audio streams and named clips so that any code can play a
 * clip through static calls. Initialize rebuilds both dictionaries from the inspector arrays,
 * restores each stream's mute state from PlayerPrefs and marks the player initialized.
 * SetStreamActive and Play do nothing before that or after OnDisable. A stream counts as active
 * while its preference key is absent, so muting writes the key and unmuting deletes it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

    public class AudioPlayer : MonoBehaviour {

	    [System.Serializable]
	    public class Stream
	    {
		    public Streams key;
		    public bool active;
		    public bool soundOverlap;
		    public AudioSource source;
            public string ppKey
            {
                get
                {
                    // For key Sfx this yields "AP_Sfx". GetStreamActive builds the same string
                    // separately, so the two must stay in step.
                    return "AP_" + key.ToString();
                }
            }
        }

        [System.Serializable]
	    public class Audio
	    {
		    public string key;
		    public AudioClip clip;
	    }

	    public static bool initialized;
	    public static Dictionary<Streams, Stream> streams = new Dictionary<Streams, Stream>();
	    public static Dictionary<string, Audio> audios = new Dictionary<string, Audio>();

	    public Stream[] streamsList = new Stream[]{};
	    public Audio[] audiosList = new Audio[]{};

	    public enum Streams {Music, Sfx}

	    void OnEnable()
	    {
		    Initialize ();
	    }

	    void OnDisable()
	    {
		    initialized = false;
	    }

	    public void Initialize()
	    {
		    streams.Clear ();
		    audios.Clear ();

		    for (int i = 0; i < audiosList.Length; i++) {
			    // The first entry for a key wins, and later duplicates in the array are skipped.
			    if(!audios.ContainsKey(audiosList[i].key))
			    {
				    audios.Add(audiosList[i].key, audiosList[i]);
			    }
		    }

            for (int i = 0; i < streamsList.Length; i++) {
			    if(!streams.ContainsKey(streamsList[i].key))
			    {
                    // Activity is read from the saved preference here and applied to the
                    // AudioSource mute flag in the loop below.
                    streamsList[i].active = !PlayerPrefs.HasKey(streamsList[i].ppKey);
				    streams.Add(streamsList[i].key, streamsList[i]);
			    }
		    }

		    // This must be set before the loop, because SetStreamActive returns early while
		    // uninitialized.
		    initialized = true;

            foreach (KeyValuePair<Streams, Stream> item in streams)
            {   
                SetStreamActive(item.Value.key, item.Value.active);
            }
	    }

        public static event Action<Streams, bool> StreamSetActive;
	    public static void SetStreamActive(Streams streamKey, bool active)
	    {
		    if (!initialized)
			    return;

		    // The indexer throws KeyNotFoundException when the stream key was not listed in
		    // streamsList.
		    Stream stream = streams [streamKey];

		    stream.active = active;
            stream.source.mute = !active;

            if (active)
            {
                if (PlayerPrefs.HasKey(stream.ppKey))
                    PlayerPrefs.DeleteKey(stream.ppKey);
            }
            else
            {
                if(!PlayerPrefs.HasKey(stream.ppKey))
                    PlayerPrefs.SetInt(stream.ppKey, 1);
            }

            if (StreamSetActive != null)
                StreamSetActive(streamKey, active);
        }

        public static bool GetStreamActive(Streams streamKey)
        {
            string key = "AP_" + streamKey.ToString();
            // Reads only PlayerPrefs, so it answers even before Initialize has run.
            return !PlayerPrefs.HasKey(key);
        }


        public static void Play(Streams streamKey, string audioKey)
        {
            if(!initialized)
                return;

            Stream stream = streams [streamKey];

		    if (!stream.active)
			    return;

		    Audio audio = null;

		    if (audios.ContainsKey (audioKey)) {
			    audio = audios [audioKey];
		    }

		    // Unknown audio keys are ignored without error.
		    if (audio == null)
			    return;

		    // Overlapping streams layer clips with PlayOneShot. Otherwise the current clip is
		    // stopped and replaced, so the stream plays one clip at a time.
		    if (stream.soundOverlap) {
			    stream.source.PlayOneShot (audio.clip);
		    } else {
			    stream.source.Stop ();
			    stream.source.clip = audio.clip;
			    stream.source.Play ();
		    }
	    }

    }
