// The engine's part: a small scene built in code, run for six seconds.
using System;
using UnityEngine;

// Adds a box whose center sits y above the object; width sets both x and z, so the footprint is
// square.
void Box(GameObject thing, float y, float width, float height)
{
    var box = thing.AddComponent<BoxCollider>();
    box.center = new Vector3(0, y, 0);
    box.size = new Vector3(width, height, width);
}

// Ground slab, one unit thick and centered half a unit down, so its top face lies at y = 0.
Box(new GameObject(), -0.5f, 40, 1);
var player = new GameObject();
player.AddComponent<PlayerHealth>().health.Changed += (from, to) => Console.WriteLine($"player health {from} -> {to}");
// Layer 8 is the only layer in the enemies' obstacleMask of 1 << 8.
var obstacle = new GameObject { layer = 8 };
obstacle.transform.position = new Vector3(0, 0, 6);
Box(obstacle, 1, 2, 2);
var enemies = new EnemyAI[2];
for (int i = 0; i < 2; i++)
{
    var enemy = new GameObject { tag = "Enemy" };
    enemy.transform.position = new Vector3(3 * i, 0, 10);
    enemy.AddComponent<Animator>();
    Box(enemy, 1, 0.8f, 2);
    enemies[i] = enemy.AddComponent<EnemyAI>();
    enemies[i].target = player.transform;
    enemies[i].obstacleMask = 1 << 8;
}
for (int frame = 1; frame <= 6 * 60; frame++)
{
    Engine.Frame(1 / 60f);
    // The frame % 60 check sits in the loop test, so positions print once per simulated second.
    for (int i = 0; frame % 60 == 0 && i < 2; i++)
    {
        Vector3 p = enemies[i].transform.position;
        Console.WriteLine($"{frame / 60}s enemy {i + 1} at ({p.x:F2}, {p.y:F2}, {p.z:F2})");
    }
}
