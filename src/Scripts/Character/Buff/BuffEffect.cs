/*
 * Finish destroys the whole effect GameObject, not just this component.
 */
using UnityEngine;

// Buff的特效，Buff結束時呼叫Finish移除
public class BuffEffect : MonoBehaviour
{
  public void Finish ()
  {
    Destroy (gameObject);
  }
}
