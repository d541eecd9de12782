/*
 * Pushes one color to every SpriteRenderer and tk2dSprite under this object, collected in Awake,
 * which seeds the color from the first SpriteRenderer found, else from the first tk2dSprite.
 */
using UnityEngine;


public class ColorUnifier : MonoBehaviour {

	private Color _color;
	public Color color{
		set{
			_color = value;
			SetColor(value);
		}
		get{ return _color; }
	}
	protected SpriteRenderer[] baseSprites;
	protected tk2dSprite[] sprites;
	
	protected virtual void SetColor(Color value){
		int i = baseSprites.Length;
		while(i-- > 0){
			baseSprites[i].color = value;
		}
		i = sprites.Length;
		while(i-- > 0){
			sprites[i].color = value;
		}
	}

	public virtual void Awake(){
		baseSprites = GetComponentsInChildren<SpriteRenderer>();
		sprites = GetComponentsInChildren<tk2dSprite>();

		if(baseSprites.Length > 0){
			color = baseSprites[0].color;
		}else if(sprites.Length > 0){
			color = sprites[0].color;
		}
	}

}
