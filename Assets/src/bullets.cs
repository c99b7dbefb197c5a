/*
 * A component whose Start, Update and Main bodies are empty.
 */
using System;

[Serializable]
public class bullets : UnityEngine.MonoBehaviour
{
public bullets() {
}
public virtual void Start() {
}
public virtual void Update() {
}
public virtual void Main() {
}
}
