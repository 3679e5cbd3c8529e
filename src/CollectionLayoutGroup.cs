/*
 * Arranges its child rects in a grid with a fixed column count, filling rows from the first child,
 * with every cell the same size. The horizontal input pass reports a width taken from padding,
 * columns, cell width and spacing. The vertical input pass reports a height from a row count
 * derived from the child count. Arranging then runs in two passes: the horizontal pass drives each
 * child's anchors, position and size through the tracker and pins it top-left. The vertical pass
 * places each child by its row and column, aligning every row by its own width.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionLayoutGroup : LayoutGroup
{
	[SerializeField] private Vector2 cellSize;
	public Vector2 CellSize {
		get { return cellSize; }
		set {
			SetProperty(ref cellSize, value);
		}
	}

	[SerializeField] private Vector2 spacing;
	public Vector2 Spacing {
		get { return spacing; }
		set {
			SetProperty(ref spacing, value);
		}
	}

	[SerializeField] private int columns;
	public int Colummns {
		get { return columns; }
		set {
			// Values below 1 are stored as 1.
			SetProperty(ref columns, Mathf.Max(1, value));
		}
	}

	/// <summary>
	/// Minimum and preferred width are the same, so the grid asks for an exact width. Example:
	/// padding 10+10, cells 100 wide, 3 columns, spacing 5 gives 20+300+10 = 330.
	/// </summary>
	public override void CalculateLayoutInputHorizontal () {
		// Always
		base.CalculateLayoutInputHorizontal();

		// Calculate the ideal width of the rect
		float horizontalWidth = padding.horizontal + cellSize.x * columns + spacing.x * (columns - 1);

		// Assign
		SetLayoutInputForAxis(horizontalWidth, horizontalWidth, -1, 0);
	}

	/// <summary>
	/// Integer ceiling of children over columns: 7 children in 3 columns gives (7+2)/3 = 3 rows,
	/// and 6 children gives 8/3 = 2.
	/// </summary>
	public override void CalculateLayoutInputVertical () {
		// Calculate the number of rows
		int rowCount = (rectChildren.Count + columns - 1) / columns;

		// Calculate the ideal height of the rect
		float verticalHeight = padding.vertical + cellSize.y * rowCount + spacing.y * (rowCount - 1);

		// Assign
		SetLayoutInputForAxis(verticalHeight, verticalHeight, -1, 1);
	}

	public override void SetLayoutHorizontal () {
		// Arrange
		SetCellsAlongAxis(0);		
	}

	public override void SetLayoutVertical () {
		// Arrange
		SetCellsAlongAxis(1);
	}

	/// <summary>
	/// Axis 0 only prepares anchors and size. Positions are set in the axis 1 pass, once the row
	/// count is known.
	/// </summary>
	private void SetCellsAlongAxis (int axis) {
		// Cells along horizonal
		if (axis == 0) {
			// On each transform
			for (int i = 0; i < rectChildren.Count; i++) {

				// Grant access
				RectTransform rect = rectChildren[i];
	
				// Track
				m_Tracker.Add(this, rect,
					DrivenTransformProperties.Anchors |
					DrivenTransformProperties.AnchoredPosition |
					DrivenTransformProperties.SizeDelta);
				
				// Anchor topleft
				rect.anchorMin = Vector2.up;
				rect.anchorMax = Vector2.up;

				// Assign size
				rect.sizeDelta = cellSize;
			}	
		}
		// Cells along vertical
		else {
			// Calculate the number of rows
			int rowCount = (rectChildren.Count + columns - 1) / columns;

			// On each transform
			for (int i = 0; i < rectChildren.Count; i++) {
				// Grant access
				RectTransform rect = rectChildren[i];

				// Real coordinates
				int rowCoordinate = i / columns;
				int columnCoordinate = i % columns;

				// A partial last row is measured by its own item count. With 7 children in 3
				// columns, row 2 holds min(3, 7-6) = 1 cell.
				int itemCount = Mathf.Min(columns, rectChildren.Count - rowCoordinate * columns);

				// Width is n cells plus n-1 gaps. A single-cell row needs just the cell width, so
				// the alignment offsets that row on its own.
				Vector2 requiredSpace = new Vector2(itemCount * (cellSize.x + spacing.x) - spacing.x,
																						rowCount * (cellSize.y + spacing.y) - spacing.y);

				// GetStartOffset places the block inside the padded rect according to the group's
				// child alignment.
				Vector2 startOffset = new Vector2(GetStartOffset(0, requiredSpace[0]),
				                                  GetStartOffset(1, requiredSpace[1]));

				// Parametrize positioning
				SetChildAlongAxis(rect, 0, startOffset.x + (cellSize[0] + spacing[0]) * columnCoordinate, cellSize[0]);
				SetChildAlongAxis(rect, 1, startOffset.y + (cellSize[1] + spacing[1]) * rowCoordinate, cellSize[1]);
			}
		}
	}
}
