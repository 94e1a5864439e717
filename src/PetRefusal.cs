/*
 * Holds one refused desire: its orientation flag, its desire type and an Int64 date value.
 */
using System;

public class PetRefusal
{
    public bool Bontarian;
    public PetDesireManager.DesireType DesireType;
    public Int64 Date;
}
