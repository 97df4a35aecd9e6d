/*
 * Activates only the model at the given index; an index outside the array deactivates all of them.
 */
using NaughtyAttributes;
using UnityEngine;

public class ModellSwitcher : MonoBehaviour
{

    public GameObject[] modells;

    public void SetIndex(int index)
    {
        for (int i = 0; i < modells.Length; i++)
        {
            modells[i].SetActive(i == index);
        }
    }
}
