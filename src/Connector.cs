/*
 * One opening of a course tile. direction is the side it faces (north = +Z, east = +X) and turns
 * with the tile in Tile.Rotate.
 */
using UnityEngine;

public class Connector : MonoBehaviour
{
    public enum Direction { NORTH, EAST, SOUTH, WEST }

    public bool connected;
    public bool exitOnly;
    public Direction direction;

    public void Rotate(bool clockwise)
    {
        direction = (Direction)(((int)direction + (clockwise ? 1 : 3)) % 4);
    }

    public bool IsOpposite(Connector other)
    {
        return ((int)direction + 2) % 4 == (int)other.direction;
    }
}
