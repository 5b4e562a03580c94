/*
 * Runs one car at a time on a timer. SelectCar picks a random car, activates it, records its start
 * position and draws a random wait and speed. Update counts the wait down and then moves the car
 * each frame until it has covered 150 units, when the car is put back and hidden and the cycle
 * starts again. The car's audio plays while it drives and pauses with the level.
 */
using UnityEngine;

public class ArenaCityCars : MonoBehaviour
{
    public GameObject[] cars;
    public float speed, minTime, maxTime, minSpeed, maxSpeed, time;
    public float distance;
    
    private Vector3 startPoint;
    public bool drive;
    private GameObject car;
    private AudioSource audioS;

    void Start()
    {
        SelectCar();
    }

    void Update()
    {
        if (!LevelManager.isPaused)
        {
            if (drive)
            {
                if (!audioS.isPlaying)
                {
                    audioS.Play();
                }
                Drive();
                // distance grows by speed once per frame, not per second, so with speed 0.5 the
                // run ends after 300 frames whatever the frame rate.
                if (distance >= 150f)
                {
                    car.transform.position = startPoint;
                    car.gameObject.SetActive(false);
                    drive = false;
                    distance = 0f;
                    SelectCar();
                }
            }
            else
            {
                if (time <= 0f)
                {
                    // drive turns on in the first frame that finds the wait at or below zero; that
                    // frame then returns before any decrement.
                    drive = true;
                    return;
                }
                time = time - Time.deltaTime;
            }
        }
        else
        {
            audioS.Pause();
        }
    }

    void SelectCar()
    {
        time = Random.Range(minTime, maxTime);
        speed = Random.Range(minSpeed, maxSpeed);
        car = cars[Random.Range(0, cars.Length)];
        car.gameObject.SetActive(true);
        startPoint = car.transform.position;
        audioS = car.GetComponent<AudioSource>();
    }

    void Drive()
    {
        // Movement is scaled by speed but not by Time.deltaTime.
        car.transform.Translate(car.transform.forward*speed, Space.World);
        distance += speed;
    }

    void OnCollisionEnter(Collision collision)
    {
        // NPC layers make the car destroy the NPC it hits, while layer 9 hides the hit object and
        // ends the game.
        if (collision.gameObject.layer == 11 || collision.gameObject.layer == 12 || collision.gameObject.layer == 14)
        {
            collision.gameObject.GetComponent<NpcAI>().DestroyNpc(true, false);
        }
        else if (collision.gameObject.layer == 9)
        {
            collision.gameObject.SetActive(false);
            LevelManager.gameOver = true;
        }
    }
}
