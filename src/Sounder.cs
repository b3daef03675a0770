/*
 * Plays named clips from StaticData.Audio through a fixed set of child AudioSources, reached
 * through the static Instance set in Awake. Refresh makes sure there are SourcesCount child
 * sources. Play uses the first idle source or, when all are busy, cuts off a random one.
 */
using UnityEngine;

public class Sounder : MonoBehaviour
{
    public static Sounder Instance;
    AudioSource[] sources;
    public int SourcesCount = 5;

    void Awake()
    {
        Instance = this;
        Refresh();
    }

    [ContextMenu("Refresh")]
    public void Refresh()
    {
        // Rebuilds only when the child count differs; with a matching count, the existing
        // children's AudioSources are reused.
        if (transform.childCount != SourcesCount)
        {
            // Removes children from the end so indices stay valid; DestroyImmediate lets this run
            // from the context menu in edit mode.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(transform.GetChild(i).gameObject);
            }
            sources = new AudioSource[SourcesCount];
            for (int i = 0; i < SourcesCount; i++)
            {
                GameObject go = new GameObject("Source" + (i + 1));
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                sources[i] = go.AddComponent<AudioSource>();
                // No play on awake and no looping, so a source becomes free again when its clip
                // ends.
                sources[i].playOnAwake = false;
                sources[i].loop = false;
            }
        }
        else
        {
            sources = GetComponentsInChildren<AudioSource>();
        }
    }
    public void Play(string name)
    {
        Play(name, 1);
    }
    public void Play(string name, float volume)
    {
        AudioClip clip = StaticData.Audio[name];
        // The first source that is not playing takes the clip.
        foreach (var item in sources)
        {
            if (!item.isPlaying)
            {
                item.clip = clip;
                item.volume = volume;
                item.Play();
                return;
            }
        }
        {
            // When all sources are busy, one picked at random from index 0..SourcesCount-1 is
            // restarted with the new clip.
            AudioSource source = sources[Random.Range(0, SourcesCount)];
            source.clip = clip;
            source.volume = volume;
            source.Play();
            return;
        }
    }
    public bool IsPlaying(string name)
    {
        // True only if some source holds this exact clip and is still playing it.
        AudioClip clip = StaticData.Audio[name];
        foreach (var item in sources)
        {
            if (item.clip == clip && item.isPlaying)
                return true;
        }
        return false;
    }

    public void PlayButtonSound()
    {
        Play("BtnDown");
    }
}
