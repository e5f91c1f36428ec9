/*
 * Spawns copies of a prefab as children of this object, placing each at a local x proportional to
 * a time value and at a fixed y set by which spawn method is called. Every copy is kept in a list
 * so the clear methods can destroy them all at once. Awake must run before any spawn or clear
 * call, since it creates the list they all share.
 */
using System.Collections.Generic;
using UnityEngine;

public class LatencySpreadDisplay : MonoBehaviour
{
    [SerializeField]
    private GameObject samplePrefab;

    [SerializeField]
    private float maxTime = 1f;

    /// <summary>
    /// Holds every sample spawned and not yet cleared. It is created in Awake, so calls made before
    /// Awake would find it null.
    /// </summary>
    private List<GameObject> spawnedSamples;

    /// <summary>
    /// Local units per unit of time along x; for example, a time of 0.5 lands at x = 64.
    /// </summary>
    private float sampleSpacing = 128f;

    private void Awake()
    {
        spawnedSamples = new List<GameObject>();
    }

    /// <summary>
    /// Destroys every tracked sample and empties the list; each other method that loops with
    /// Destroy and then calls Clear does the same. Unity's Destroy takes effect at the end of the
    /// frame, so the objects can still exist until then, but the list no longer refers to them.
    /// </summary>
    public void RemoveAllSamples()
    {
        foreach (GameObject item in spawnedSamples)
        {
            Object.Destroy(item);
        }
        spawnedSamples.Clear();
    }

    public void DestroyAndClearSamples()
    {
        foreach (GameObject item in spawnedSamples)
        {
            Object.Destroy(item);
        }
        spawnedSamples.Clear();
    }

    public void ClearAllSamples()
    {
        foreach (GameObject item in spawnedSamples)
        {
            Object.Destroy(item);
        }
        spawnedSamples.Clear();
    }

    public void EraseSamples()
    {
        foreach (GameObject item in spawnedSamples)
        {
            Object.Destroy(item);
        }
        spawnedSamples.Clear();
    }

    public void SpawnSampleAt875(float time)
    {
        // The parent is set before localPosition is assigned, so the position is measured in this
        // object's space.
        GameObject sample = Object.Instantiate(samplePrefab);
        sample.transform.SetParent(base.transform);
        // x grows linearly with time and is not clamped, so negative or large times place samples
        // past either end. y is fixed at 875 for this method.
        sample.transform.localPosition = new Vector2(time * sampleSpacing, 875f);
        spawnedSamples.Add(sample);
    }

    public void SpawnSampleAt1396(float time)
    {
        GameObject sample = Object.Instantiate(samplePrefab);
        sample.transform.SetParent(base.transform);
        sample.transform.localPosition = new Vector2(time * sampleSpacing, 1396f);
        spawnedSamples.Add(sample);
    }

    public void SpawnSampleAt1384(float time)
    {
        GameObject sample = Object.Instantiate(samplePrefab);
        sample.transform.SetParent(base.transform);
        sample.transform.localPosition = new Vector2(time * sampleSpacing, 1384f);
        spawnedSamples.Add(sample);
    }

    public void DestroySpawnedSamples()
    {
        foreach (GameObject item in spawnedSamples)
        {
            Object.Destroy(item);
        }
        spawnedSamples.Clear();
    }

    public void ResetSamples()
    {
        foreach (GameObject item in spawnedSamples)
        {
            Object.Destroy(item);
        }
        spawnedSamples.Clear();
    }

    /// <summary>
    /// Matches the other spawn methods but uses y of 0, so samples sit on this object's local x
    /// axis.
    /// </summary>
    public void SpawnSampleAt0(float time)
    {
        GameObject sample = Object.Instantiate(samplePrefab);
        sample.transform.SetParent(base.transform);
        sample.transform.localPosition = new Vector2(time * sampleSpacing, 0f);
        spawnedSamples.Add(sample);
    }

    public void ClearSpawnedSamples()
    {
        foreach (GameObject item in spawnedSamples)
        {
            Object.Destroy(item);
        }
        spawnedSamples.Clear();
    }

    public void SpawnSampleAt734(float time)
    {
        GameObject sample = Object.Instantiate(samplePrefab);
        sample.transform.SetParent(base.transform);
        sample.transform.localPosition = new Vector2(time * sampleSpacing, 734f);
        spawnedSamples.Add(sample);
    }

    public void SpawnSampleAt60(float time)
    {
        GameObject sample = Object.Instantiate(samplePrefab);
        sample.transform.SetParent(base.transform);
        sample.transform.localPosition = new Vector2(time * sampleSpacing, 60f);
        spawnedSamples.Add(sample);
    }

    public void SpawnSampleAt271(float time)
    {
        GameObject sample = Object.Instantiate(samplePrefab);
        sample.transform.SetParent(base.transform);
        sample.transform.localPosition = new Vector2(time * sampleSpacing, 271f);
        spawnedSamples.Add(sample);
    }

    public void DestroyAllSamples()
    {
        foreach (GameObject item in spawnedSamples)
        {
            Object.Destroy(item);
        }
        spawnedSamples.Clear();
    }

    public void DestroyAllSpawned()
    {
        foreach (GameObject item in spawnedSamples)
        {
            Object.Destroy(item);
        }
        spawnedSamples.Clear();
    }
}
