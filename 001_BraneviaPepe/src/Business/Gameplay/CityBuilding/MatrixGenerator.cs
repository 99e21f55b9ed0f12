/*
 * Builds flat, upward-facing quad mesh data from a 2D grid of cell states, one quad per cell that
 * is neither Removed nor, when excludeOpen is set, Open. CreateMatrix makes two passes with
 * identical skip rules: the first counts vertices and triangle indices so the arrays are sized
 * exactly, the second fills them. Both filters must stay the same, or the second pass would write
 * past the arrays or leave slots unfilled.
 */
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public class MatrixGenerator
    {
  /// <summary>
  /// Dimension 0 of cellMatrix maps to world X and dimension 1 to world Z; each quad spans cellSize
  /// per axis, shrunk by inner on every side.
  /// </summary>
  public static void CreateMatrix (CellState[ , ] cellMatrix, out MeshData meshData , Color colorOpen, Color colorClosed,
    float cellSize, float inner, bool excludeOpen = false)
  {
    int offset = 0;
    int counter = 0;

    //count the vertices and triangle indices needed for every cell that gets a quad
    for (int iter0 = 0; iter0 < cellMatrix.GetLength (0); iter0++) {
      for (int iter1 = 0; iter1 < cellMatrix.GetLength (1); iter1++) {
        if (cellMatrix [iter0 , iter1] == CellState.Removed)
          continue;

        if (cellMatrix [iter0 , iter1] == CellState.Open && excludeOpen)
          continue;

        // Four vertices and six indices (two triangles) per kept cell, matching what the second
        // pass writes.
        offset += 4;
        counter += 6;
      }
    }

    meshData = new MeshData {
      //each cell has 4 vertices and each is unique because of the shading caused by the vertex colors
      Vertices = new Vector3[offset] ,
      Normals = new Vector3[offset] ,
      Uv = new Vector2[offset] ,
      Colors = new Color[offset] ,
      Triangles = new int[counter]
    };

    offset = 0;
    counter = 0;
    for (int iter0 = 0; iter0 < cellMatrix.GetLength (0); iter0++) {
      for (int iter1 = 0; iter1 < cellMatrix.GetLength (1); iter1++) {
        if (cellMatrix [iter0 , iter1] == CellState.Removed)
          continue;

        if (cellMatrix [iter0 , iter1] == CellState.Open && excludeOpen)
          continue;

        //vertex generation
        meshData.Vertices [offset] = new Vector3 (iter0 , 0 , iter1) * cellSize + new Vector3 (inner , 0 , inner);
        meshData.Vertices [offset + 1] = new Vector3 (iter0 + 1 , 0 , iter1) * cellSize + new Vector3 (-inner , 0 , inner);
        meshData.Vertices [offset + 2] = new Vector3 (iter0 , 0 , iter1 + 1) * cellSize + new Vector3 (inner , 0 , -inner);
        meshData.Vertices [offset + 3] = new Vector3 (iter0 + 1 , 0 , iter1 + 1) * cellSize + new Vector3 (-inner , 0 , -inner);

        //normals, uv and color
        meshData.Normals [offset] = meshData.Normals [offset + 1] = meshData.Normals [offset + 2] = meshData.Normals [offset + 3] = Vector3.up;

        meshData.Uv [offset] = Vector2.zero;
        meshData.Uv [offset + 1] = Vector2.right;
        meshData.Uv [offset + 2] = Vector2.up;
        meshData.Uv [offset + 3] = Vector2.one;

        // Any state other than Open gets colorClosed.
        meshData.Colors [offset] = meshData.Colors [offset + 1] = meshData.Colors [offset + 2] = meshData.Colors [offset + 3] =
          cellMatrix [iter0 , iter1] == CellState.Open ? colorOpen : colorClosed;

        //1st triangle
        meshData.Triangles [counter + 0] = offset + 0;
        meshData.Triangles [counter + 1] = offset + 2;
        meshData.Triangles [counter + 2] = offset + 1;

        // counter moves 3 per triangle while offset moves 4 only after the cell, so both triangles
        // index the current quad.
        counter += 3;

        //2nd triangle
        meshData.Triangles [counter + 0] = offset + 2;
        meshData.Triangles [counter + 1] = offset + 3;
        meshData.Triangles [counter + 2] = offset + 1;

        counter += 3;

        //4 vertices per cell
        offset += 4;
      }
    }
  }
  }
}
