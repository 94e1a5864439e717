/// <summary>
/// Holds the named animation states as shared static instances. Each one sets the sequence label
/// names to play and whether the loop part repeats. Entries with only a middle name are single
/// clips, while the three-part ones put a start and an end around a repeating middle. The fields
/// are public, static and mutable, so changing one instance affects every place that uses it.
/// </summary>
public class AnimationSequences
{
	/// <summary>
	/// This is the only idle entry that loops; the two below leave Looping at its default false and
	/// play once.
	/// </summary>
	public static AnimationSequenceData DefaultSequence = new AnimationSequenceData() { MiddleSequence = "Idel01", Looping = true };
	public static AnimationSequenceData IdleSequence1 = new AnimationSequenceData() { MiddleSequence = "Idel02" };
	public static AnimationSequenceData IdleSequence2 = new AnimationSequenceData() { MiddleSequence = "Idel03" };
	/// <summary>
	/// Caress, tired and talk repeat their middle sequence and have no start or end part.
	/// </summary>
	public static AnimationSequenceData CaressSequence = new AnimationSequenceData() { MiddleSequence = "Caresse", Looping = true };
	public static AnimationSequenceData TiredSequence = new AnimationSequenceData() { MiddleSequence = "Fatigue_Boucle", Looping = true };
	/// <summary>
	/// From here to ListenSequence, every state has start, loop and end names built from one stem
	/// with _Start, _Boucle and _Fin, and all of them loop.
	/// </summary>
	public static AnimationSequenceData SleepSequence = new AnimationSequenceData() { StartSequence = "Dodo_Start", MiddleSequence = "Dodo_Boucle", EndSequence = "Dodo_Fin", Looping = true };
	public static AnimationSequenceData CrySequence = new AnimationSequenceData() { StartSequence = "Pleure_Start", MiddleSequence = "Pleure_Boucle", EndSequence = "Pleure_Fin", Looping = true };
	public static AnimationSequenceData IllSequence = new AnimationSequenceData() { StartSequence = "Malade_Start", MiddleSequence = "Malade_Boucle", EndSequence = "Malade_Fin", Looping = true };
	public static AnimationSequenceData HungrySequence = new AnimationSequenceData() { StartSequence = "Faim_Start", MiddleSequence = "Faim_Boucle", EndSequence = "Faim_Fin", Looping = true };
	public static AnimationSequenceData SadSequence = new AnimationSequenceData() { StartSequence = "Deprime_Start", MiddleSequence = "Deprime_Boucle", EndSequence = "Deprime_Fin", Looping = true };
	public static AnimationSequenceData HappySequence = new AnimationSequenceData() { StartSequence = "Heureux_Start", MiddleSequence = "Heureux_Boucle", EndSequence = "Heureux_Fin", Looping = true };
	public static AnimationSequenceData LaughSequence = new AnimationSequenceData() { StartSequence = "Contant_Start", MiddleSequence = "Contant_Boucle", EndSequence = "Contant_Fin", Looping = true };
	public static AnimationSequenceData EatSequence = new AnimationSequenceData() { StartSequence = "Manger_Start", MiddleSequence = "Manger_Boucle", EndSequence = "Manger_Fin", Looping = true };
	public static AnimationSequenceData AngrySequence = new AnimationSequenceData() { StartSequence = "Venere_Start", MiddleSequence = "Venere_Boucle", EndSequence = "Venere_Fin", Looping = true };
	public static AnimationSequenceData ListenSequence = new AnimationSequenceData() { StartSequence = "Ecouter_Start", MiddleSequence = "Ecouter_Boucle", EndSequence = "Ecouter_Fin", Looping = true };
	/// <summary>
	/// From here on, every entry except TalkSequence names a single sequence and keeps Looping
	/// false, so it plays once.
	/// </summary>
	public static AnimationSequenceData WinSequence = new AnimationSequenceData() { MiddleSequence = "Win" };
	public static AnimationSequenceData MockingSequence = new AnimationSequenceData() { MiddleSequence = "Grimace" };
	public static AnimationSequenceData TouchSequence = new AnimationSequenceData() { MiddleSequence = "Touch" };
	public static AnimationSequenceData NoSequence = new AnimationSequenceData() { MiddleSequence = "Non" };
	public static AnimationSequenceData YesSequence = new AnimationSequenceData() { MiddleSequence = "Oui" };
	/// <summary>
	/// Right and left are separate states; the caller picks which one to use.
	/// </summary>
	public static AnimationSequenceData RightSlapSequence = new AnimationSequenceData() { MiddleSequence = "Claque_Droite" };
	public static AnimationSequenceData LeftSlapSequence = new AnimationSequenceData() { MiddleSequence = "Claque_Gauche" };
	public static AnimationSequenceData TalkSequence = new AnimationSequenceData() { MiddleSequence = "Parler", Looping = true };
}

/*
                        Animation Names

 Flash self:
	#	* Idel01
	#	* Idel02
	#	* Idel03
	#	* Caresse
	# * Fatigue_Boucle
	#
 Flash actions:
	#	* Dodo_Start
	#	* Dodo_Boucle
	#	* Dodo_Fin
	#
	#	* Pleure_Start
	#	* Pleure_Boucle
	#	* Pleure_Fin
	#
	#	* Malade_Start
	#	* Malade_Boucle
	#	* Malade_Fin
	#
	#	* Faim_Start
	#	* Faim_Boucle
	#	* Faim_Fin
	#
	#	* Deprime_Start
	#	* Deprime_Boucle
	#	* Deprime_Fin
	#
	#	* Heureux_Start
	#	* Heureux_Boucle
	#	* Heureux_Fin
	#
	#	* Contant_Start
	#	* Contant_Boucle
	#	* Contant_Fin
	#
	#	* Manger_Start
	#	* Manger_Boucle
	#	* Manger_Fin
	#
	#	* Venere_Start
	#	* Venere_Boucle
	#	* Venere_Fin
	#
	#	* Ecouter_Start
	#	* Ecouter_Boucle
	#	* Ecouter_Fin
	#
	#	* Win
	#
	#	* Grimace
	#	* Touch
	#
	#	* Non
	#	* Oui
	#
	#	* Claque_Droite
	#	* Claque_Gauche
	#
 	#	* Parler
*/
