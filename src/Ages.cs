/*
 * Defines the four shared life stages. OrderedAges fixes their sequence, which Age.Previous, Next
 * and GetTotalDuration depend on.
 */
using UnityEngine;

public class Ages
{
    public static Age Baby = new Age(AgeType.BABY, 172800, 5f, 0.7f);
    public static Age Child = new Age(AgeType.CHILD, 518400, 20f, 0.8f);
    public static Age Adult = new Age(AgeType.ADULT, 691200, 30f, 0.9f);
    public static Age Elder = new Age(AgeType.MATURE, 345600, 40f, 1f);

    public static Age[] OrderedAges = {Baby, Child, Adult, Elder};
}
