/*
 * A bare MonoSingleton subclass whose only member is a constructor calling the base.
 */
using UnityEngine;

public class Preloader : MonoSingleton<Preloader>
{
	public Preloader() : base()
	{}
}
