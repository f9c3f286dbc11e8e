/*
 * Prints the current stack trace whenever this component gets disabled.
 */
using UnityEngine;
using System;

public class DisableCheck : MonoBehaviour
{
    private void OnDisable() {
      print(Environment.StackTrace);
    }
}
