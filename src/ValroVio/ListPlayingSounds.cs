/*
 * Gathers every AudioSource in the scene that is playing, in Awake, Start and each frame. It logs
 * each one's name and draws the names one per line over the whole screen.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ValroVio
{

public class ListPlayingSounds : MonoBehaviour {

    public List<AudioSource> playing = new List<AudioSource>();
    public string compiledList = string.Empty;

    public void OnGUI()
    {
        GUI.Label(new Rect(0, 0, Screen.width, Screen.height), compiledList);
    }

    void Awake()
    {
        CheckSounds();
    }

	// Use this for initialization
	void Start () {
        CheckSounds();
	}
	
	// Update is called once per frame
	void Update () {
        CheckSounds();
    }
       
    void CheckSounds()
    {
        playing.Clear();
        AudioSource[] sources = GameObject.FindObjectsOfType<AudioSource>();
        foreach (AudioSource s in sources) {
            if (s.audio.isPlaying) {
                playing.Add(s);
                Debug.Log(s.name);
            }
            else {
                playing.Remove(s);
            }
        }

        // The text is rebuilt from scratch on each call, so a source that has stopped drops out on
        // the next frame.
        compiledList = string.Empty;
        foreach (AudioSource s in playing) {
            compiledList += s.name + "\n";
        }
    }
}
}
