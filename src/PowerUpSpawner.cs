/*
 * On the master client, spawns random power-ups as networked scene objects at random intervals and
 * destroys each one after Duration seconds. A client that becomes master adopts the power-ups it
 * is not tracking and restarts their lifetimes.
 */
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpSpawner : MonoBehaviour
{
    public SnowBall SnowBallProjectilePrefab;
    /// <summary>
    /// Prefab names passed to InstantiateSceneObject; the third name is Shield in bomb mode and
    /// Wall otherwise.
    /// </summary>
    protected string[] PowerUpsTypes;
    public float SpawnsIntervalInSeconds; // Serán instanciados en posiciones random del escenario.
    protected List<PowerUp> PowerUps;
    protected GameManager GameManager;
    protected float NextSpawn;
    public float Duration; // Duracion del powerUp en el area de juego.
    protected int PowerUpCounter;
    protected bool WasMaster;

    private void Awake()
    {             
        this.GameManager = FindObjectOfType<GameManager>();
        PowerUps = new List<PowerUp> ();
    }

    void Start()
    {
        PowerUpsTypes = new [] { "FrostGun", "GravityGun", MenuManager.Game_Mode == GameManager.GameMode.BOMB ? "Shield" : "Wall", "FastRun" };    
        PowerUpCounter = 0;        
        // Each wait is the interval times a random factor from 0.5 to 1.5, so a 10 s interval
        // gives 5 to 15 s.
        NextSpawn = SpawnsIntervalInSeconds * Random.Range(0.5f, 1.5f);
    }
    
    void Update()
    {            
        // A new master client takes over the power-ups that the one before it spawned.
        if (PhotonNetwork.IsMasterClient && !WasMaster)
        {
            foreach (PowerUp powerUp in FindObjectsOfType<PowerUp>())
            {
                if (!PowerUps.Contains(powerUp))
                {
                    powerUp.DisappearsIn = Duration;
                    PowerUps.Add(powerUp);
                }
            }
        }
        // Remembering the previous state makes the adoption above run only on the frame this
        // client becomes master.
        WasMaster = PhotonNetwork.IsMasterClient;

        if (!PhotonNetwork.IsMasterClient || MenuManager.Demo || GameManager.GameInfo.State == GameInfo.States.ENDED)
        {
            return;
        }
        
        NextSpawn -= Time.deltaTime;
        if(SpawnsIntervalInSeconds > 0 && NextSpawn < 0)
        {
            int type = Random.Range(0, PowerUpsTypes.Length);
            
            // Zeroing y flattens the point into a horizontal disc of radius Radius.
            Vector3 position = Random.insideUnitSphere * GameManager.LevelGenerator.Radius;
            position.y = 0;
            PowerUp newPowerUp = PhotonNetwork.InstantiateSceneObject(PowerUpsTypes[type], position, Quaternion.Euler(-90, 0, 0)).GetComponent<PowerUp>();
            newPowerUp.transform.parent = this.GameManager.transform;
            newPowerUp.DisappearsIn = Duration;
            PowerUps.Add(newPowerUp);
                        
            NextSpawn = SpawnsIntervalInSeconds * Random.Range(0.5f, 1.5f);
        }

        // Restamos los timers de cada powerUp, para destruir instancias viejas.
        for(int i = PowerUps.Count - 1; i >= 0; i--)
        {
            PowerUps[i].DisappearsIn -= Time.deltaTime;
            if(PowerUps[i].DisappearsIn < 0)
            {
                PhotonNetwork.Destroy(PowerUps[i].gameObject);
                // Walking backwards keeps the remaining indices valid after RemoveAt.
                PowerUps.RemoveAt(i);
            }		
        }
    }

    /// <summary>
    /// The lifetimes are only zeroed here; the master's next Update subtracts the frame time and
    /// destroys them.
    /// </summary>
    public void ResetPowerUps()
    {
        for (int i = PowerUps.Count - 1; i >= 0; i--)
        {
            PowerUps[i].DisappearsIn = 0;
        }
    }
}
