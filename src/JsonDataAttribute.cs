/*
 * Marker attribute with no members. DataSaver's contract resolver serializes only members that
 * carry it.
 */
using System;

public class JsonDataAttribute : Attribute
{
}
