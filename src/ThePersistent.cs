/*
 * Two data-only components: a gold count, and a name plus two volume values.
 */
using UnityEngine;

public class Progress : MonoBehaviour 
{
	public int golds;
}

public class Settings : MonoBehaviour 
{
	public string charName;
	public float BGMVol;
	public float SFXVol;
}
