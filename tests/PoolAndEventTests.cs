/*
 * Tests a self-removing event listener, type-separated reuse in an object pool, and muting of
 * sound effects with the choice saved in PlayerPrefs. Each test swaps process-wide state: the
 * constructor gives it a fresh PlayerPrefs file, and the audio test redirects Console.Out. The
 * assembly attribute turns off parallel runs so those swaps never overlap.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PoolAndEventTests
{
    public PoolAndEventTests()
    {
        // A unique file under the temp directory per test instance keeps settings saved by one
        // test from being read by another.
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tsv");
    }

    [Fact]
    public void RemovedListenerNoLongerHears()
    {
        var events = new GameObject().AddComponent<EventCtrl>();
        var heard = 0;
        // Declared as null first so the lambda can refer to itself when it unsubscribes.
        EventCtrl.Listener once = null;
        // Removing itself while handling "E" means the second trigger must not reach it, so heard
        // stays at 1.
        once = (sender, data) => { heard++; events.RemoveListener("E", once); };
        events.AddListener("E", once);
        events.TriggerEvent("E", null, null);
        events.TriggerEvent("E", null, null);
        Assert.Equal(1, heard);
    }

    [Fact]
    public void ReleasedObjectIsHandedOutAgainOnlyForItsType()
    {
        var pool = new GameObject().AddComponent<PoolCtrl>();
        pool.digitPrefab = Prefab(EntityType.Digit);
        pool.pointPrefab = Prefab(EntityType.Point);
        var digit = pool.GetObject(EntityType.Digit);
        Assert.True(digit.activeSelf);
        pool.ReleaseObject(digit);
        Assert.False(digit.activeSelf);
        // Asking for a Point while a released Digit sits idle must create a Point, not return the
        // Digit.
        var point = pool.GetObject(EntityType.Point);
        Assert.NotSame(digit, point);
        Assert.Equal(EntityType.Point, point.GetComponent<PoolEntityCtrl>().type);
        // The first Digit request returns the released instance, which then counts as in use, so
        // the next Digit request gets a new object.
        Assert.Same(digit, pool.GetObject(EntityType.Digit));
        Assert.NotSame(digit, pool.GetObject(EntityType.Digit));
    }

    [Fact]
    public void NoSoundWhileEffectsAreOffAndTheSettingSurvivesARestart()
    {
        var obj = new GameObject();
        obj.AddComponent<AudioSource>();
        var audio = obj.AddComponent<AudioCtrl>();
        audio.shoot = new AudioClip { name = "shoot" };
        var output = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(output);
        try
        {
            audio.PlayEffect(audio.shoot, -1);
            // PlayEffect reports each played clip on the console as "[Audio] " plus the clip name.
            Assert.Contains("[Audio] shoot", output.ToString());
            audio.SetEnableEffect(false);
            // Setting the same path again is how this test mimics a restart, so the disabled state
            // must come back from the saved file.
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            Assert.False(audio.IsEnableEffect());
            // The buffer is cleared so the next assertion sees only what the second PlayEffect
            // call writes.
            output.GetStringBuilder().Clear();
            audio.PlayEffect(audio.shoot, -1);
            Assert.Equal("", output.ToString());
        }
        finally
        {
            Console.SetOut(stdout);
        }
    }

    /// <summary>
    /// Builds an inactive object named after the type and tagged with a PoolEntityCtrl of that
    /// type, so tests can check which type the pool returned.
    /// </summary>
    private static GameObject Prefab(EntityType type)
    {
        var prefab = new GameObject(type.ToString());
        prefab.SetActive(false);
        prefab.AddComponent<PoolEntityCtrl>().type = type;
        return prefab;
    }
}
