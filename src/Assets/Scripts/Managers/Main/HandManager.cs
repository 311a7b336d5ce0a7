/*
 * Shows a hand pointer that moves between two points as an on-screen hint. Show starts ShowHand,
 * which spawns the hand and moves it with its MoveManager. With simulateClic the hand switches to
 * its pressed look, moves faster, and ResetHand then releases, hides, destroys and respawns it in
 * a loop. Without it, WaveHand sends the hand back and forth through MoveManager completion
 * callbacks. _hand holds the current hand, and Stop destroys it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HandManager : MonoBehaviour
{
    public GameObject HandPrefab;

    private GameObject _hand;

    public void Show(Vector3 initialPosition, Vector3 endPosition, bool simulateClic, float speed = 0.02f)
    {
        StartCoroutine(ShowHand(initialPosition, endPosition, simulateClic, speed));
    }

    public void Stop()
    {
        if(_hand != null)
        {
            Destroy(_hand);
        }
    }

    protected IEnumerator ShowHand(Vector3 initialPosition, Vector3 endPosition, bool simulateClic, float speed)
    {
        _hand = PrefabManager.Instantiate<GameObject>("Prefabs/UI/Hand", initialPosition, Quaternion.identity);
        float localSpeed = speed;

        if(simulateClic)
        {
            yield return new WaitForSeconds(0.25f);
            if(_hand != null)
            {
                _hand?.transform?.Find("Clic")?.gameObject?.SetActive(true);
                _hand?.transform?.Find("NoClic")?.gameObject?.SetActive(false);
                // The pressed stroke runs at triple speed, e.g. 0.02 becomes 0.06.
                localSpeed = localSpeed * 3;
            }
        }

        _hand?.GetComponent<MoveManager>()?.Move(endPosition, () => 
        {
            if(simulateClic)
            {
                // The base speed is passed on rather than localSpeed, so each restart triples from
                // the same value instead of compounding.
                StartCoroutine(ResetHand(initialPosition, endPosition, speed));
            }
            else
            {
                WaveHand(initialPosition, endPosition, speed);
            }
        }, localSpeed);
    }

    protected IEnumerator ResetHand(Vector3 initialPosition, Vector3 endPosition, float speed)
    {
        yield return new WaitForSeconds(0.25f);
        // _hand is checked after every wait; a Stop during a wait destroys it, the Unity null
        // check then fails, and the click loop ends.
        if(_hand != null)
        {
            _hand.transform.Find("Clic").gameObject.SetActive(false);
            _hand.transform.Find("NoClic").gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(0.25f);

        if(_hand != null)
        {
            _hand.SetActive(false);
            yield return new WaitForSeconds(0.5f);

            if(_hand != null)
            {
                Destroy(_hand);
                StartCoroutine(ShowHand(initialPosition, endPosition, true, speed));
            }
        }
    }

    private void WaveHand(Vector3 initialPosition, Vector3 endPosition, float speed)
    { 
        // The hand moves toward whichever endpoint it is resting on the opposite of; if it is at
        // neither, no move is queued and the waving stops.
        if(_hand.transform.position == initialPosition)
        {
            _hand.GetComponent<MoveManager>().Move(endPosition, () => WaveHand(initialPosition, endPosition, speed), speed);
        }
        else if(_hand.transform.position == endPosition)
        {
            _hand.GetComponent<MoveManager>().Move(initialPosition, () => WaveHand(initialPosition, endPosition, speed), speed);
        }
    }
}
