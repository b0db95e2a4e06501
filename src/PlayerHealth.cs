/*
 * Holds health starting at 100; TakeDamage subtracts from it and clamps the result at zero.
 */
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    public ReactiveVariable<int> health = new ReactiveVariable<int>(100);

    public void TakeDamage(int amount)
    {
        health.Value = System.Math.Max(health.Value - amount, 0);
    }
}
