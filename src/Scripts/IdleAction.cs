/*
 * An Action that adds nothing to the base class.
 */
using UnityEngine;

public class IdleAction : Action {
    public IdleAction() : base() {
    }
}
