/*
 * A level tile that holds its connectors and placement data. Rotate turns every connector in the
 * same direction, then turns the tile itself by 90 degrees about the vertical axis.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tile : MonoBehaviour {

    public List<Connector> connectors;
    public int minimumLevel;
    public int frequency = 1;
    public int par; // Average score
    public float difficulty = 1f; // Scale from 0-1 : 0- very easy, 1- very hard
    public bool canHavePillar = true;
    public bool fatPillar = false;

    public void Rotate(bool clockwise) {
        foreach (Connector connector in connectors) {
            connector.Rotate(clockwise);
        }
        if (clockwise)
            transform.Rotate(0,90,0);
        else
            transform.Rotate(0,-90,0);
    }
}
