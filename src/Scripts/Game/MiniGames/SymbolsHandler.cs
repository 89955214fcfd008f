/*
 * Runs a three-column symbol matching puzzle in which each column holds four SymbolObject tiles,
 * and picking one tile per column showing the same symbol clears that line. The symbols grid is
 * indexed [column, row] and selected by column; rows below linesCount are live, and matched tiles
 * are shifted into the higher rows. OnObjectSelected is the hub: a full match marks the tiles,
 * realigns the grid and lowers linesCount, while a mismatch darkens the live tiles, deals them new
 * symbols and spins them like reels in Update before they slide back into place. SolveGameProcess
 * plays matching lines automatically.
 */
using UnityEngine;

public class SymbolsHandler : MGMainHandler, IDeserialized
{
  [DoNotSerialize]
  public Material highlightMaterial;
  [DoNotSerialize]
  public Material spiderMaterial;
  public int linesCount = 4;
  /// <summary>
  /// usedSymbols[column, id] records which symbol ids a column already shows, so each column keeps
  /// its ids distinct.
  /// </summary>
  public bool[,] usedSymbols = new bool[3, 4];
  private Color spiderMaterialColor = new Color(0.5f, 0.5f, 0.5f, 0.0f);
  private SymbolObject[,] symbols = new SymbolObject[3, 4];
  /// <summary>
  /// The selected row for each column, or -1 when that column has no selection.
  /// </summary>
  private int[] selected = new int[3];
  public int matchedLinesCount;
  private bool isRotating;
  private float padY;
  private float offsetY;
  /// <summary>
  /// vy, ay and maxSpeed drive the reel spin: speed grows by 200 units per second each second, up
  /// to 400.
  /// </summary>
  private float vy;
  private float ay = 200f;
  private float maxSpeed = 400f;
  public bool isLocked;

  private void Start()
  {
    this.isLocked = false;
    for (int index = 0; index < 3; ++index)
      this.selected[index] = -1;
    this.StartCoroutine(this.LateInit());
  }

  public void Deserialized()
  {
  }

  private System.Collections.IEnumerator LateInit()
  {
    yield return new WaitForEndOfFrame();
    // The grid is filled from each tile's own posX and posY, so every cell needs exactly one tile
    // or the later loops hit a null.
    foreach (SymbolObject symbolObject in this.GetComponentsInChildren<SymbolObject>())
    {
      this.symbols[symbolObject.posX, symbolObject.posY] = symbolObject;
      symbolObject.ParentHandler = this;
    }
    // When restoring a saved game, the tiles are laid out for the saved linesCount instead of
    // dealing new symbols.
    if (this.isLevelLoading)
    {
      for (int index1 = 0; index1 < 3; ++index1)
      {
        for (int index2 = 0; index2 < 4; ++index2)
        {
          SymbolObject symbol = this.symbols[index1, index2];
          Vector3 position = symbol.transform.position;
          // Row layout: rows are spaced 240/(linesCount+1) apart below y = 120, e.g. linesCount 4
          // gives 72, 24, -24 and -72, and linesCount 3 gives 60, 0, -60 and -120.
          position.y = (float) (120.0 - (double) (index2 + 1) * (240.0 / ((double) this.linesCount + 1.0)));
          symbol.transform.position = position;
        }
      }
      // For a save taken while locked, matched tiles are hidden and every tile is laid out again,
      // which also unlocks the puzzle.
      if (this.isLocked)
      {
        for (int index1 = 0; index1 < 3; ++index1)
        {
          for (int index2 = 0; index2 < 4; ++index2)
          {
            SymbolObject symbol = this.symbols[index1, index2];
            if (symbol.isMatched)
              symbol.gameObject.Transparent();
          }
        }
        this.MoveObjectsToStart();
      }
      // A restored game with no lines left completes at once.
      if (this.linesCount != 0)
        yield break;
      this.OnGameCompleted();
    }
    else
      this.InitSymbols();
  }

  protected void Update()
  {
    // The reel animation only runs after ConfuseObjectsStartMove has set isRotating.
    if (!this.isRotating)
      return;
    if ((double) this.vy < (double) this.maxSpeed)
    {
      this.vy += this.ay * Time.deltaTime;
      if ((double) this.vy > (double) this.maxSpeed)
        this.vy = this.maxSpeed;
    }
    this.offsetY += this.vy * Time.deltaTime;
    // Reel spacing widens from the row spacing toward 65 at 30 units/s, e.g. starting from 48 with
    // four lines, it reaches 65 after about 0.57 s.
    if ((double) this.padY < 65.0)
    {
      this.padY += 30f * Time.deltaTime;
      if ((double) this.padY > 65.0)
        this.padY = 65f;
    }
    for (int index1 = 0; index1 < 3; ++index1)
    {
      for (int index2 = 0; index2 < 4; ++index2)
      {
        if (this.symbols[index1, index2].isRotating)
        {
          Vector3 position = this.symbols[index1, index2].transform.position;
          // Each tile's y wraps within [-2*padY, 2*padY) with rows one padY apart, so the column
          // scrolls like a reel; at padY 65 the range is -130 to 130.
          float t = (float) (4 - index2) * this.padY + this.offsetY;
          position.y = -this.padY * 2f + Mathf.Repeat(t, this.padY * 4f);
          this.symbols[index1, index2].transform.position = position;
          // Columns stop in turn at offsetY 520, 780 and 1040; a tile stops only once it has
          // wrapped low enough (y at most -100), then slides up to its row at half the current
          // speed and regains full colour.
          if ((double) this.offsetY >= (double) (260 * (2 + index1)) && (double) position.y <= -100.0)
          {
            this.symbols[index1, index2].isRotating = false;
            iTween.MoveTo(this.symbols[index1, index2].gameObject, iTween.Hash("y", (120f - (float) (index2 + 1) * (240f / (float) (this.linesCount + 1))), "easetype", iTween.EaseType.easeOutCubic, "speed", (float) ((double) this.vy / 2.0)));
            iTween.ColorTo(this.symbols[index1, index2].gameObject, iTween.Hash("color", new Color(1f, 1f, 1f, 1f), "easetype", iTween.EaseType.linear, "time", 1f, "delay", 0.5f, "includechildren", false));
            // The puzzle unlocks when the bottom live tile of column 2 stops.
            if (index1 == 2 && index2 == this.linesCount - 1)
              this.isLocked = false;
          }
        }
      }
    }
    // Spinning ends at offsetY 1560, past every column's stop threshold.
    if ((double) this.offsetY < 1560.0)
      return;
    this.isRotating = false;
  }

  private int GetRandomSymbolId(int column)
  {
    // Rerolls until it hits an id not yet used in the column, so at least one of the four ids must
    // be free there or the loop never ends.
    int index;
    do
    {
      index = Random.Range(0, 4);
    }
    while (this.usedSymbols[column, index]);
    return index;
  }

  private void SetSymbolId(int x, int y, int id)
  {
    // The reservation is recorded by id rather than by row, so it belongs to the symbol.
    this.usedSymbols[x, id] = true;
    this.symbols[x, y].SetSymbolId(id);
  }

  private void InitSymbols()
  {
    // One id is shared by all three columns and placed at a random live row in each, which
    // guarantees at least one matchable line, e.g. id 2 at rows 1, 3 and 0.
    int[] matchRows = new int[3];
    int sharedId = this.GetRandomSymbolId(0);
    for (int index = 0; index < 3; ++index)
    {
      int row = Random.Range(0, this.linesCount);
      matchRows[index] = row;
      this.SetSymbolId(index, row, sharedId);
    }
    // Remaining live rows get ids not yet used in their column; rows at or past linesCount, which
    // hold matched tiles, are left alone.
    for (int x = 0; x < 3; ++x)
    {
      for (int y = 0; y < this.linesCount; ++y)
      {
        if (matchRows[x] != y)
        {
          int id = this.GetRandomSymbolId(x);
          this.SetSymbolId(x, y, id);
        }
      }
    }
  }

  private void ClearUsedSymbolsIds()
  {
    for (int x = 0; x < 3; ++x)
    {
      for (int y = 0; y < 4; ++y)
      {
        // Matched tiles keep their ids reserved, so newly dealt symbols never repeat them within a
        // column.
        if (!this.symbols[x, y].isMatched)
        {
          int symbolId = this.symbols[x, y].symbolId;
          this.usedSymbols[x, symbolId] = false;
        }
      }
    }
  }

  private void AddSymbolsRow()
  {
    int[] symbolCounts = new int[4];
    int[,] symbolColumns = new int[4, 3];
    int mostUsedSymbol = -1;
    int maxCount = 0;
    for (int index1 = 0; index1 < 3; ++index1)
    {
      for (int index2 = 0; index2 < 3; ++index2)
      {
        int symbolId = this.symbols[index1, index2].symbolId;
        symbolColumns[symbolId, symbolCounts[symbolId]] = index1;
        ++symbolCounts[symbolId];
        if (symbolCounts[symbolId] > maxCount)
        {
          maxCount = symbolCounts[symbolId];
          mostUsedSymbol = symbolId;
        }
      }
    }
    int newSymbol = mostUsedSymbol;
    bool[] missingColumns = new bool[3];
    for (int index = 0; index < 3; ++index)
      missingColumns[index] = true;
    for (int index = 0; index < maxCount; ++index)
      missingColumns[symbolColumns[mostUsedSymbol, index]] = false;
    for (int x = 0; x < 3; ++x)
    {
      int index = 3;
      int id = newSymbol;
      iTween.Stop(this.symbols[x, index].gameObject);
      this.SetSymbolId(x, index, id);
      this.symbols[x, index].isMatched = false;
      this.symbols[x, index].GetComponent<tk2dSprite>().color = Color.white;
      Vector3 position = this.symbols[x, index].transform.position;
      position.y = -130f;
      this.symbols[x, index].transform.position = position;
    }
    this.MoveObjectsToStart();
  }

  /// <summary>
  /// Swaps two tiles' grid slots and fixes their posY; world positions change only when
  /// swapPosition is true.
  /// </summary>
  private void SwapSymbols(int x, int y1, int y2, bool swapPosition)
  {
    if (y1 == y2)
      return;
    if (swapPosition)
    {
      Vector3 position = this.symbols[x, y1].transform.position;
      this.symbols[x, y1].transform.position = this.symbols[x, y2].transform.position;
      this.symbols[x, y2].transform.position = position;
    }
    SymbolObject symbol = this.symbols[x, y1];
    this.symbols[x, y1] = this.symbols[x, y2];
    this.symbols[x, y2] = symbol;
    this.symbols[x, y1].posY = y1;
    this.symbols[x, y2].posY = y2;
  }

  public void OnObjectSelected(SymbolObject obj)
  {
    if (obj.isSelected)
    {
      // A new selection replaces any other selected tile in the same column.
      this.selected[obj.posX] = obj.posY;
      int posX = obj.posX;
      for (int index = 0; index < 4; ++index)
      {
        if (index != obj.posY && this.symbols[posX, index].isSelected)
        {
          this.symbols[posX, index].isSelected = false;
          this.symbols[posX, index].UpdateSelect();
        }
      }
      bool allSelected = true;
      bool allMatch = true;
      bool columnSelected = false;
      // columnSelected is reset for each column, so allSelected ends true only if all three
      // columns have a selection; matching compares normal sprite ids with those of the tile just
      // picked.
      for (int index = 0; index < 3; ++index)
      {
        int selected = this.selected[index];
        if (selected >= 0)
        {
          columnSelected = true;
          if (this.symbols[index, selected].spriteId != obj.spriteId)
            allMatch = false;
        }
        else
          columnSelected = false;
        allSelected = allSelected && columnSelected;
      }
      if (allSelected)
      {
        if (allMatch)
        {
          // On a match, the tiles are marked and the line is shifted to the bottom of the grid;
          // after 2 s the game either completes or the remaining tiles are laid out again for the
          // smaller linesCount.
          for (int index = 0; index < 3; ++index)
          {
            int row = this.selected[index];
            this.symbols[index, row].SetMathed();
          }
          this.isLocked = true;
          ++this.matchedLinesCount;
          this.AlignObjects();
          --this.linesCount;
          if (this.linesCount == 0)
            this.Invoke("OnGameCompleted", 2f);
          else
            this.Invoke("MoveObjectsToStart", 2f);
          GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Corridor", "MatchSpiders");
        }
        else
        {
          // On a mismatch, selections are cleared and the ids of unmatched tiles are freed before
          // the live tiles are reshuffled.
          for (int index = 0; index < 3; ++index)
          {
            int selected = this.selected[index];
            this.selected[index] = -1;
            this.symbols[index, selected].isSelected = false;
            this.symbols[index, selected].UpdateSelect();
          }
          this.isLocked = true;
          this.ClearUsedSymbolsIds();
          this.ConfuseObjects();
          GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Corridor", "ConfuseSpiders");
        }
      }
    }
    else
      this.selected[obj.posX] = -1;
  }

  private void AlignObjects()
  {
    for (int x = 0; x < 3; ++x)
    {
      if (this.selected[x] >= 0)
      {
        // Bubbles the matched tile down to row 3 by successive swaps, e.g. row 1 swaps with 2 and
        // then with 3, shifting the old rows 2 and 3 up; this changes grid order only, not
        // positions.
        for (int y = this.selected[x]; y < 3; ++y)
          this.SwapSymbols(x, y, y + 1, false);
        this.selected[x] = -1;
      }
    }
  }

  private void MoveObjectsToStart()
  {
    for (int index1 = 0; index1 < 3; ++index1)
    {
      // All tiles are tweened to the layout for the current linesCount; the lock is released at
      // once, not when the one-second tweens end.
      for (int index2 = 0; index2 < 4; ++index2)
        iTween.MoveTo(this.symbols[index1, index2].gameObject, iTween.Hash("y", (120f - (float) (index2 + 1) * (240f / (float) (this.linesCount + 1))), "easetype", iTween.EaseType.easeInOutCubic, "time", 1f));
    }
    this.isLocked = false;
  }

  private void ConfuseObjects()
  {
    for (int index1 = 0; index1 < 3; ++index1)
    {
      for (int index2 = 0; index2 < this.linesCount; ++index2)
      {
        this.symbols[index1, index2].isSelected = false;
        this.symbols[index1, index2].isRotating = true;
        this.symbols[index1, index2].UpdateSelect();
        // Live tiles darken to black at 70% alpha in a staggered wave of (column*4+row)/16 s, e.g.
        // column 1 row 2 starts after 0.375 s.
        iTween.ColorTo(this.symbols[index1, index2].gameObject, iTween.Hash("color", new Color(0.0f, 0.0f, 0.0f, 0.7f), "easetype", iTween.EaseType.linear, "time", 0.5f, "delay", (float) ((index1 * 4 + index2) * 0.0625), "includechildren", false));
      }
    }
    this.Invoke("ConfuseObjectsStartMove", 1f);
  }

  private void ConfuseObjectsStartMove()
  {
    // New symbols are dealt while the tiles are dark, and padY starts at the current row spacing
    // so the reel opens from the laid-out positions.
    this.InitSymbols();
    this.isRotating = true;
    this.padY = (float) (240.0 / ((double) this.linesCount + 1.0));
    this.offsetY = 0.0f;
    this.vy = 0.0f;
  }

  private void OnSpiderAlphaUpdate(float value)
  {
    this.spiderMaterialColor.a = value;
    this.spiderMaterial.SetColor("_TintColor", this.spiderMaterialColor);
  }

  protected override void SolveGameProcess()
  {
    // Auto-solve clears existing selections, then matches one line every 3 s.
    this.ResetSelecting();
    this.SolveMatchLine();
  }

  private void SolveMatchLine()
  {
    if (this.linesCount <= 0)
      return;
    int index1 = 0;
    // Picks a random live row in column 0 and, in columns 1 and 2, the first live tile with the
    // same symbol id; these are selected 0, 0.5 and 1 s apart, so the third selection triggers the
    // match check in OnObjectSelected.
    int index2 = Random.Range(0, this.linesCount);
    int symbolId = this.symbols[index1, index2].symbolId;
    this.symbols[index1, index2].Invoke("SetSelected", (float) index1 * 0.5f);
    for (int index3 = 1; index3 < 3; ++index3)
    {
      for (int index4 = 0; index4 < this.linesCount; ++index4)
      {
        if (this.symbols[index3, index4].symbolId == symbolId)
        {
          this.symbols[index3, index4].Invoke("SetSelected", (float) index3 * 0.5f);
          break;
        }
      }
    }
    // Repeats every 3 s until the guard above finds no lines left.
    this.Invoke("SolveMatchLine", 3f);
  }

  private void ResetSelecting()
  {
    // Only columns 1 and 2 are cleared, and only their live rows; each SetUnselected also resets
    // that column's entry in selected.
    for (int index1 = 1; index1 < 3; ++index1)
    {
      for (int index2 = 0; index2 < this.linesCount; ++index2)
        this.symbols[index1, index2].SetUnselected();
    }
  }
}
