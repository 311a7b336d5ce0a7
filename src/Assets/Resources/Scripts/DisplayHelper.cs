/*
 * Deactivates every non-null entry of list, then activates the one at index, which must lie within
 * the array.
 */
using UnityEngine;

public class DisplayHelper : MonoBehaviour
{
    public GameObject[] list;
    public void DisplayNoneBut(int index)
    {
        foreach (GameObject go in list)
        {
            go?.SetActive(false);
        }
        list[index].SetActive(true);
    }
}
