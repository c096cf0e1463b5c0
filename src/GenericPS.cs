using UnityEngine;

/// <summary>
/// Plays its particles and removes itself after 2 seconds, whatever the particle duration is.
/// </summary>
public class GenericPS : MonoBehaviour
{
    ParticleSystem ps;
    private float time;
    // Start is called before the first frame update
    void Start()
    {
        ps = GetComponent<ParticleSystem>();
        ps.Play();
        time = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        if (time >= 2f)
        {
            Destroy(gameObject);
        }
    }
}
