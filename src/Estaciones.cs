/*
 * Links a station's object to its distance from the user and its coordinates.
 */
using System;
using UnityEngine;

[Serializable]
public class Estaciones
{
    public GameObject obj_estacion;
    public float distancia_usuario;
    public Vector2 coordenadas;
}
