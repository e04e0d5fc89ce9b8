using UnityEngine;

[RequireComponent(typeof (UIGrid))]
[RequireComponent(typeof(UIWidget))]
public class BetterGrid : MonoBehaviour {
	
	/// <summary>
	/// Axis or axes the widget is resized along; the other axis keeps its current size.
	/// </summary>
	public enum ResizeMode {
		horizontal,
		vertical,
		both
	}
	public ResizeMode Resizemode;

	public bool CenterGrid;

	private UIGrid _grid;


	[ContextMenu("Execute")]	// Unity wird darauf hingewiesen dass es eine Kontextspezifische Fuktion ist wenn man im editor darauf rechtsklickt steht Execute im Kontextmenü
	public void Resize() {
		UIWidget widget = GetComponent<UIWidget>();
		int topAnchor = widget.topAnchor.absolute;	// wir merken uns die bestehende Verankerung, damit wir nur über dem ende expanden, nicht genwerumm
		// Bottom is anchored to the same target as the top so both offsets share one reference.
		widget.bottomAnchor.target = widget.topAnchor.target;
		
		if (_grid == null)	// zur Sicherheit, falls es doch nicht hat nochmals holen
			_grid = GetComponent<UIGrid>();
		
		int count = 0;
		if (_grid.hideInactive) {
			// wenn hideInactive zählen wir nur die aktiven Kinder
			for (int i = 0; i < transform.childCount; i++) {
				count += transform.GetChild(i).gameObject.activeSelf ? 1 : 0 ;
			}
		} else {
			count = _grid.transform.childCount;
		}

		_grid.Reposition ();
		
		//**Analisiert anhand des GridArrangement wie die Größe des Gitters geändert werden muss
		if (_grid.arrangement == UIGrid.Arrangement.Horizontal)
		{
			// wenn horizontal
			if (Resizemode == ResizeMode.horizontal || Resizemode == ResizeMode.both) {
				// Along the arrangement axis the size is capped at maxPerLine cells; maxPerLine 0
				// means no wrapping, e.g. 7 items, maxPerLine 3, cellWidth 100 gives width 300.
				widget.width = (count > _grid.maxPerLine) && (_grid.maxPerLine != 0)	// Wenn Anzahl elemente größer als max per zeile
					? _grid.maxPerLine * (int)_grid.cellWidth	// ist die Breite max per zeile * Zeilenabstand (Breite je Zeile)
					: count * (int)_grid.cellWidth;	// ist die breite Anzahl elemente * Zeilenabstand (breite ohne umbrüche)
			}
			
			if (Resizemode == ResizeMode.vertical || Resizemode == ResizeMode.both) {
				
				// Across the arrangement axis one line per maxPerLine items, rounded up: 7 items,
				// maxPerLine 3, cellHeight 50 gives 3 lines, height 150; with no limit any item
				// gives one line and zero items give zero.
				widget.height = (_grid.maxPerLine != 0 ? Mathf.CeilToInt((float)count/(float)_grid.maxPerLine) : (count > 0 ? 1 : 0)) * (int)_grid.cellHeight;
			}
		}
		else
		{
			// Wenn veritkal
			if (Resizemode == ResizeMode.vertical || Resizemode == ResizeMode.both) {
				widget.height = (count > _grid.maxPerLine) && (_grid.maxPerLine != 0)
					? _grid.maxPerLine * (int)_grid.cellHeight	// Höhe max per Zeile falls max per Zeile nicht 0 ist
					: count * (int)_grid.cellHeight;	// Höhe anzahl elemente
			}
			if (Resizemode == ResizeMode.horizontal || Resizemode == ResizeMode.both) {
				widget.width = (_grid.maxPerLine != 0 ? Mathf.CeilToInt((float)count/(float)_grid.maxPerLine) : (count > 0 ? 1 : 0)) * (int)_grid.cellWidth;
			}
		}

		//  wir geben der neuen Größe wieder die bestehende Verankerung, so dass das Grid statt vom Mittelpunkt vom unteren Ende aus expandiert
		widget.bottomAnchor.absolute = (widget.topAnchor.absolute = topAnchor) - widget.height;	// wir verankern die Unterkante absolut im Abstand der Grid-Höhe
		widget.topAnchor.absolute = topAnchor;	// und die obere wieder so wie sie war

		if (CenterGrid) {
			// wir zentrieren die Buttons im Grid indem wir sie je  nach richtung um die hälfte zurückschieben
			for (int i = 0; i < transform.childCount; i++) {
				Transform child = transform.GetChild(i);
				// Every child is shifted, including inactive ones, and the shift is not undone
				// first, so calling Resize twice without a Reposition in between moves children
				// twice.
				child.localPosition = new Vector3(child.localPosition.x - (Resizemode == ResizeMode.horizontal || Resizemode == ResizeMode.both ? (widget.width*0.5f) : 0f),
				                                  child.localPosition.y - (Resizemode == ResizeMode.vertical || Resizemode == ResizeMode.both ? (widget.height*0.5f) : 0f),
				                                  child.localPosition.z);
			}
		}
	}
	
	private void Awake() {
		_grid = GetComponent<UIGrid>();
	}

	void OnEnable()
    {	
		Resize();
		// Runs again a moment later so a layout that settles after enabling is measured once more.
		Invoke("Resize", 0.1f);
    }
    

}
