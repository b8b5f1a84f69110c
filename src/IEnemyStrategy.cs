/*
 * Contract with a single Step method, which implementers run given the game manager and player.
 */
using Client;
using UnityEngine;

public interface IEnemyStrategy {
    void Step(GameManager gameManager, Player player);
}
