/*
 * Plays a looping defeat effect: the model's animator is stopped and every colored part turns
 * black. Two staggered coroutine chains each spawn a random explosion prefab at a random local
 * position every 0.533 seconds and remove it after the same delay.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;

public class DefeatExplosions : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(this.ExplosionCoroutineInit());

        GetComponent<Animator>().enabled = false;
        var childs = GetComponentsInChildren<MeshColorParent>();
        foreach (var child in childs)
        {
            child.color = Color.black;
        }
    }

    private IEnumerator ExplosionCoroutineInit()
    {
        // Two chains offset by 0.2 seconds make explosions overlap.
        StartCoroutine(this.ExplosionCoroutine());
        yield return new WaitForSeconds(.2f);
        StartCoroutine(this.ExplosionCoroutine());
    }

    private IEnumerator ExplosionCoroutine()
    {
        StartCoroutine(this.DisplayRandomExplosion());

        yield return new WaitForSeconds(0.533f);
        // Each chain restarts itself, so explosions continue for as long as this component runs
        // coroutines.
        StartCoroutine(this.ExplosionCoroutine());
    }

    private IEnumerator DisplayRandomExplosion()
    {
        // The integer upper bound is exclusive, so prefabs Explosion1 to Explosion5 are chosen.
        int index = Random.Range(1, 6);
        float X = Random.Range(-4.5f, 1.5f);
        float Y = Random.Range(1.0f, 6.5f);
        GameObject explosion = PrefabManager.Instantiate<GameObject>(string.Format("Prefabs/Effects/Explosion{0}", index));
        explosion.transform.parent = this.transform;
        explosion.transform.localPosition = new Vector3(X, Y, 0);

        // The lifetime equals the spawn interval, so each chain keeps about one explosion alive at
        // a time.
        yield return new WaitForSeconds(0.533f);
        GameObject.Destroy(explosion);
    }

}
