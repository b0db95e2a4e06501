/*
 * Tests the reactive value and the enemy behaviour against the stub engine, advancing time by
 * calling Engine.Frame with chosen steps. xUnit builds a new EnemyAITests for each test, so its
 * constructor clears Engine.Objects first, and objects from earlier tests never join later
 * raycasts, overlaps or updates. Enemy behaviour is read back from position, facing and Animator
 * parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ReactiveVariableTests
{
    [Fact]
    public void ChangedTellsPreviousAndNewValueOnlyOnChange()
    {
        var v = new ReactiveVariable<string>();
        var seen = new List<string>();
        // Each entry records the old value, the new value and Value read inside the handler, so
        // Value is already updated when Changed fires; the second "a" adds nothing, and null
        // prints as empty.
        v.Changed += (prev, next) => seen.Add($"{prev}>{next}:{v.Value}");
        v.Value = "a";
        v.Value = "a";
        v.Value = null;
        Assert.Equal(new[] { ">a:a", "a>:" }, seen);
    }
}

public class EnemyAITests
{
    public EnemyAITests() => Engine.Objects.Clear();

    static GameObject Thing(float x, float y, float z, int layer = 0)
    {
        var thing = new GameObject { layer = layer };
        thing.transform.position = new Vector3(x, y, z);
        return thing;
    }

    static EnemyAI Enemy(float x, float y, float z, GameObject target)
    {
        var enemy = Thing(x, y, z);
        enemy.AddComponent<Animator>();
        var ai = enemy.AddComponent<EnemyAI>();
        ai.target = target?.transform;
        return ai;
    }

    static bool Param(EnemyAI ai, string name) => ai.GetComponent<Animator>().GetBool(name);

    /// <summary>
    /// The x part of the rotated forward axis (0, 0, 1); a value near 1 means facing +x.
    /// </summary>
    static float FacingX(EnemyAI ai) => (ai.transform.rotation * new Vector3(0, 0, 1)).x;

    [Fact]
    public void ChasesTheTargetAndTurnsToIt()
    {
        EnemyAI chaser = Enemy(0, 0, 0, Thing(10, 0, 0)), idle = Enemy(0, 0, 20, null);
        Engine.Frame(0.5f);
        Assert.InRange(chaser.transform.position.x, 1f, 2f);
        Assert.True(FacingX(chaser) > 0.9f && Param(chaser, "isWalking"));
        Assert.Equal(new Vector3(0, 0, 20), idle.transform.position);
    }

    [Fact]
    public void AttacksOnCooldownAndHealthStopsAtZero()
    {
        var health = Thing(1.6f, 0, 0).AddComponent<PlayerHealth>();
        var ai = Enemy(0, 0, 0, health.gameObject);
        ai.attackCooldown = 1;
        ai.damage = 60;
        Engine.Frame(1);
        Assert.True(health.health.Value == 40 && Param(ai, "Attack") && FacingX(ai) > 0.99f);
        // 0.5 s after the first hit is still inside the one-second cooldown, so health holds at
        // 40; the next 1.5 s passes the cooldown, and the second hit of 60 leaves 0, not -20.
        Engine.Frame(0.5f);
        Assert.Equal(40, health.health.Value);
        Engine.Frame(1.5f);
        Assert.Equal(0, health.health.Value);
        Assert.False(Param(ai, "Jump"));
    }

    [Fact]
    public void TurnsOffTheLineOnlyForWallsInTheMask()
    {
        var ai = Enemy(0, 0, 0, Thing(0, 0, 10));
        // A tall box one unit ahead on layer 8: only a mask that includes layer 8 makes the enemy
        // step off the x = 0 line.
        Thing(0, 0, 1, 8).AddComponent<BoxCollider>().size = new Vector3(1, 4, 1);
        ai.obstacleMask = 1 << 9;
        Engine.Frame(1 / 60f);
        Assert.Equal(0f, ai.transform.position.x);
        ai.obstacleMask = 1 << 8;
        Engine.Frame(1 / 60f);
        Assert.NotEqual(0f, ai.transform.position.x);
    }

    [Fact]
    public void KeepsApartOnlyFromEnemies()
    {
        var ai = Enemy(0, 0, 0, Thing(0, 0, 10));
        // An untagged box 0.6 units to the side is ignored; once it is tagged Enemy, the enemy
        // moves away from it.
        var other = Thing(0.6f, 0, 0).AddComponent<BoxCollider>().gameObject;
        Engine.Frame(1 / 60f);
        Assert.Equal(0f, ai.transform.position.x);
        other.tag = "Enemy";
        Engine.Frame(1 / 60f);
        Assert.True(ai.transform.position.x < 0);
    }

    [Fact]
    public void BacksOffInsideStopDistanceWithoutAttacking()
    {
        var health = Thing(1, 0, 0).AddComponent<PlayerHealth>();
        var ai = Enemy(0, 0, 0, health.gameObject);
        ai.attackCooldown = 0;
        Engine.Frame(1 / 60f);
        Assert.True(ai.transform.position.x < 0 && !Param(ai, "isWalking") && health.health.Value == 100);
    }

    [Fact]
    public void HopsSidewaysWhenStuck()
    {
        var ai = Enemy(0, 0, 0, Thing(0, 0, 10));
        // With speed 0 the enemy is stuck: there is no jump after 1 s and a flat hop after 2 s;
        // the runner, free for about 1.7 s, never jumps.
        ai.speed = 0;
        Engine.Frame(1);
        Assert.False(Param(ai, "Jump"));
        Engine.Frame(1);
        Vector3 hop = ai.transform.position;
        Assert.True(Param(ai, "Jump") && hop.y == 0);
        Assert.InRange(hop.magnitude, 1e-4f, 2f);
        var runner = Enemy(0, 0, 20, Thing(0, 0, 30));
        for (int i = 0; i < 200; i++) Engine.Frame(1 / 120f);
        Assert.False(Param(runner, "Jump"));
    }

    [Fact]
    public void SticksToGroundWithinTheRaysReach()
    {
        Thing(0, -0.5f, 0).AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
        EnemyAI above = Enemy(0, 2, 0, null), high = Enemy(5, 5, 0, null);
        above.gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 4, 1);
        Engine.Frame(1 / 60f);
        Assert.True(above.transform.position.y == 0 && high.transform.position.y == 5);
    }
}
