/*
 * Lets animation states fire events set up in the inspector by name, and starts the popup's exit
 * by setting the Animator's Out trigger.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;


public class PopupController : MonoBehaviour
{
    [System.Serializable]
    public class AnimData
    {
        public string AnimState;
        public UnityEvent OnStateReached;
    }

    public AnimData[] data;

    public void StateReached(string _currentState)
    {
        // Only the first entry whose AnimState matches is invoked.
        data.Where(x => x.AnimState.Equals(_currentState)).FirstOrDefault().OnStateReached?.Invoke();
    }

    public void ClosePopup()
    {
        GetComponent<Animator>().SetTrigger("Out");
    }
}
