/*
 * Invokes OnBack each time the Escape key is released, so each scene can bind its own back action.
 */
using UnityEngine;
using UnityEngine.Events;

public class NavigateBack : MonoBehaviour
{
    public UnityEvent OnBack;

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && OnBack != null)
        {
            OnBack.Invoke();
        }
    }
}
