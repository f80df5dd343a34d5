/*
 * Shows a numbered tile: its number sets the text, font size and color, and selection and draw
 * order are toggled on demand.
 */
using UnityEngine;

public class Tile : MonoBehaviour {
	public TextMesh textMesh;
	public int number = 1;

	public UnityEngine.SpriteRenderer spriteRanderer;
	public Color[] colorArray;
	public int row;
	public int column;
	public Color curColor;

	public GameObject tileNumber;
	Animator anim;
	bool _selected;

    public bool selected {
		set {
			_selected = value;
			anim.SetBool("selected", _selected);
		}
    }

    void Awake() {
        // The selected setter uses anim, so it must not run before Awake.
        anim = GetComponent<Animator>();
    }

	public void SelectTile() {
		selected = true;
	}

	public void setNumber(int number) {
        this.number = number;
		textMesh.text = number.ToString();

		// Numbers of one or two digits get size 100 and three digits get 80; longer ones keep the
		// previous size.
		if ( number.ToString().Length < 3) textMesh.fontSize = 100;
		else {
			if ( number.ToString().Length == 3 ) {
				textMesh.fontSize = 80;
			}
		}
		
		// Colors cycle by number: with 4 colors, number 5 takes index (5-1)%4 = 0.
		SetColor( colorArray[ (number-1) % colorArray.Length ] );
    }

	public void upgrade(int gap = 1) {
		setNumber(number + gap);
	}

	public void AboveAllOn() {
		
		spriteRanderer.sortingOrder = 10;
		tileNumber.layer = LayerMask.NameToLayer("Score");
	}

	public void AboveAllOff() {
		spriteRanderer.sortingOrder = -10;
		tileNumber.layer = LayerMask.NameToLayer("Background");
	}

	public void SetColor(Color color) {
		curColor = color;
		spriteRanderer.color = curColor;
	}
}
