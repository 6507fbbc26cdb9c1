/*
 * Holds every on-screen string of the game in a table with one row per language and one column per
 * text id, filled in code when the component wakes. Awake publishes the component through the
 * static instance and fills the table at once, so other scripts can look strings up from their own
 * Start. getTranslation takes the row from the language index in SaveManager's save state and the
 * column from the caller's id. TranslationScript uses it for fixed UI labels and
 * TrophiesAchievementsManager for trophy pop-ups. Row 0 holds English, row 1 French, and no other
 * row is written.
 */
using UnityEngine;

/// <summary>
/// One instance is expected per scene, because the static field keeps whichever component woke
/// last.
/// </summary>
public class TranslationContent : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so it stays null until a TranslationContent has woken, and a lookup made
	/// before then fails with a null reference.
	/// </summary>
	public static TranslationContent instance;
	/// <summary>
	/// getTranslation does not read this field; it takes the language from the save state on every
	/// call.
	/// </summary>
	private int language;
	/// <summary>
	/// The table is 10 languages by 1000 ids. Slots that loadText never assigns stay null, so
	/// looking them up returns null. An id outside 0 to 999, or a language outside 0 to 9, throws
	/// IndexOutOfRangeException.
	/// </summary>
	private string[,] translation = new string[10, 1000];

	/// <summary>
	/// Unity runs Awake before the Start of objects loaded with it, which is why TranslationScript
	/// can read strings in its own Start.
	/// </summary>
	void Awake(){
		instance = this;
		// Filling the table here, rather than on first use, means it is complete before any lookup
		// made in the same scene.
		loadText();
	}

	/// <summary>
	/// Writes fixed literals into the table, so calling it again rewrites the same values. Both
	/// rows use the same ids, so a new string needs an entry in each row; without one, that
	/// language returns null for the id.
	/// </summary>
	public void loadText(){
		translation[0, 0] = "";
		// Ids 1 to 9 are short menu and settings labels: language, play, options, credits, world,
		// delete progress, music, sounds and level.
		translation[0, 1] = "Language";
		translation[0, 2] = "Play";
		translation[0, 3] = "Options";
		translation[0, 4] = "Credits";
		translation[0, 5] = "World";
		translation[0, 6] = "Delete progression";
		translation[0, 7] = "Musics";
		translation[0, 8] = "Sounds";
		translation[0, 9] = "Level";
		// Ids 10 to 38 are tutorial hints. The color tags are rich-text markup that a UI Text with
		// rich text enabled renders in yellow, so each opening tag needs its closing tag when the
		// text is edited.
		translation[0, 10] = "Use <color=yellow>left/right directions (in red)</color> and <color=yellow>climb button (in red)</color> to reach exit portal. Tetra move from box by box. ";
		translation[0, 11] = "Tetras can only climb 1 box height. Use <color=yellow>Tetra change button (in red)</color> to pick another Tetra. Only one is enough to complte the level.";
		translation[0, 12] = "Use <color=yellow>transformation button (in red)</color> to transform Tetra into a tetromino. It could be used as a platform by other Tetras. <color=yellow>Once changed into white tetromino</color> hit cancel button (in blue) to come back or <color=yellow>hit transformation again to confirm</color>.";
		translation[0, 13] = "Change 2 Tetras into tetromino to make the last one to reach the portal.";
		translation[0, 14] = "Press transformation button and pick a tetromino's form <color=yellow>with button (in red)</color> that will allow the black Tetra to pass. While choosing you can cancel anytime. Available tetromino's transformations are diplayed below.";
		translation[0, 15] = "Use tetromino's transformation into \"S\" to create stairs...";
		translation[0, 16] = "Use tetromino's transformation into \"I\" to allow the black Tetra to pass...";
		translation[0, 17] = "";
		translation[0, 18] = "";
		translation[0, 19] = "";
		translation[0, 20] = "When under tetromino's transformation, use <color=yellow>left / right rotation (in red)</color> to rotate the tetromino.";
		translation[0, 21] = "In addition to rotate tetromino, you can now use the mirror mode <color=yellow>button (in red)</color> to reverse them.";
		translation[0, 22] = "You can jump on tiny platforms...";
		translation[0, 23] = "If Tetra <color=yellow>falls more than 3 boxes height</color>, it will be changed into a block.";
		translation[0, 24] = "Some Tetras are sleeping. To use them you have to awake them with another Tetra.";
		translation[0, 25] = "With a bomb you can undo a tetromino's transformation. Use <color=yellow>bomb button (in red)</color> to select a tetromino to cancel its transformation with <color=yellow>validation button (in blue)</color>.";
		translation[0, 26] = "Use tetromino's <color=yellow>change button (in red)</color> to choose the tetromino to cancel. Be sure to cancel the right one...";
		translation[0, 27] = "Go down carefully ...";
		translation[0, 28] = "When Tetra walks on <color=yellow>lava</color> it will be changed into a block.";
		translation[0, 29] = "If a Tetra walks on <color=yellow>ice blocks</color> it will slip until the end of the way.";
		// Ids are not written in order: 30 and 31 come later with the control labels, and 32 and
		// 33 come after 38. Search by id rather than by position when editing.
		translation[0, 34] = "Some portal need to be activated by specific Tetras (<color=yellow>look at the portal's color</color>).";
		translation[0, 35] = "";
		translation[0, 36] = "White Tetras <color=yellow>can't jump</color>. Create a flat wat to the portal.";
		translation[0, 37] = "If Tetra touch <color=yellow>gravity inversor</color> its gravity will be inversed only for him. Check out the height before touching gravity inversors.";
		translation[0, 38] = "";
		translation[0, 32] = "";
		translation[0, 33] = "";
		// Ids 39 to 53 label the statistics screen. Ids 54 to 58 are never written and read back
		// as null.
		translation[0, 39] = "Statistics";
		translation[0,40] = "Time played:";
		translation[0,41] = "Move:";
		translation[0,42] = "Jump:";
		translation[0,43] = "Tetra swap:";
		translation[0,44] = "Tetra changed into tetrominos:";
		translation[0,45] = "Tetrominos rotation:";
		translation[0,46] = "Tetrominos mirrored:";
		translation[0,47] = "Tetra changed into block (by fire ou fall):";
		translation[0,48] = "Tetra waked up: ";
		translation[0,49] = "Restarted levels: ";
		translation[0,50] = "Finished levels (sum):";
		translation[0,51] = "Stars gained (sum):";
		translation[0,52] = "Trophy gained (sum):";
		translation[0,53] = "Tetras saved (sum):";

		// Ids 59 to 72 cover the end-of-demo message, next-level skipping, credits and the shop.
		// The price strings are fixed text, and id 72 warns that real prices vary by country.
		translation [0, 59] = "Thank you for playing the demo! You like Tetra's Escape ? Buy the full version and challenge all the 64 levels !";
		translation [0, 60] = "Exit";
		// The joystick and button control names sit at ids 30 and 31, even though they are written
		// here among the shop texts.
		translation [0, 30] = "Joystick";
		translation [0, 31] = "Buttons";
		// The level count 64 appears here as literal text, as it does in ids 59, 69 and 70.
		translation [0, 61] = "Buy other levels (64)";
		translation [0, 62] = "Blocked ? Go to the next Level ?";
		translation [0, 63] = "Credit(s) : ";
		translation [0, 64] = "Confirm";
		translation [0, 65] = "Buy credits in shop ?";
		translation [0, 66] = "Shop";
		translation [0, 67] = "Unlock full game code:";
		translation [0, 68] = "5 credits (0.79€/0,99$)";
		translation [0, 69] = "Full Version with 64 levels (2.99€/3.49$)";
		translation [0, 70] = "Full Version without ads with 64 levels (3.49€/3.99$)";
		translation [0, 71] = "If you are blocked, you can pass to next level with <color=yellow>Next Level Button (in red)</color>";
		translation [0, 72] = "!!! Prices may vary according to your country / currency !!!";

		// Ids 73 to 87 serve name entry, rating, store links, sharing, the on-screen keyboard keys
		// (83 to 86) and the achievements title.
		translation [0, 73] = "Enter your name";
		translation [0, 74] = "Change your name";
		// Ids 88 to 91 are credit lines. The escaped newlines and tabs spread each one over
		// several indented lines, and the hex color tag sets the color of the heading word.
		translation [0, 75] = "If you like this game, Please rate and comment it :";
		translation [0, 76] = "Go on Store";
		translation [0, 77] = "Discover other games by cymevo :";
		translation [0, 78] = "Go on Store";
		translation [0, 79] = "My Stats of 'TETRA's Escape', ";
		translation [0, 80] = "Progress in 'TETRA's Escape'";
		translation [0, 81] = "Other Games";
		translation [0, 82] = "Share";
		translation [0, 83] = "Space";
		translation [0, 84] = "Enter";
		translation [0, 85] = "Del";
		translation [0, 86] = "Escape";
		translation [0, 87] = "Achievements";
		translation [0, 88] = "<color=#332A1EFF>By</color>\nPaul 'cymevo' MERCIER";
		translation [0, 89] = "<color=#332A1EFF>Art by</color>";
		translation [0, 90] = "<color=#332A1EFF>Sound Effect by</color> \n\t\tMarc DUVAL\n\t\t\t\twww.sound-artist.example";
		translation [0, 91] = "<color=#332A1EFF>Music by</color>\n\t\tMELODYMAKER\n\t\t\t\twww.freesound.org";

		//Langue name
		translation [0, 100] = "En";

		// Ids 110 to 137 are trophy titles in trophy order. TrophiesAchievementsManager shows id +
		// 110, so trophy 0 reads id 110 (World 1) and trophy 27 reads id 137. Id 100 above holds
		// the language's short code, and ids 92 to 99 and 101 to 109 are never written.
		translation [0,110] = "World 1";
		translation [0,111] = "World 2";
		translation [0,112] = "World 3";
		translation [0,113] = "World 4";
		translation [0,114] = "World 5";
		translation [0,115] = "World 6";
		translation [0,116] = "World 7";
		translation [0,117] = "World 8 - End";
		// Trophies 8 to 11 (ids 118 to 121) are the star thresholds: a quarter, half, three
		// quarters and all.
		translation [0,118] = "Stars - 25%";
		translation [0,119] = "Stars - 50%";
		translation [0,120] = "Stars - 75%";
		translation [0,121] = "Stars - 100%";
		translation [0,122] = "First cup";
		// Trophies 12 to 16 (ids 122 to 126) are the cup series, starting with the first cup.
		translation [0,123] = "Cups - 25%";
		translation [0,124] = "Cups - 50%";
		translation [0,125] = "Cups - 75%";
		translation [0,126] = "Cups - 100%";
		translation [0,127] = "10 Tetras saved";
		// Trophies 17 to 21 (ids 127 to 131) count saved Tetras and moves. Trophies 22 to 27 (ids
		// 132 to 137) mark single events.
		translation [0,128] = "100 Tetras saved";
		translation [0,129] = "200 Tetras saved";
		translation [0,130] = "1000 moves";
		translation [0,131] = "2500 moves";
		translation [0,132] = "This is the game";
		translation [0,133] = "Early death";
		translation [0,134] = "And now ?";
		translation [0,135] = "Forget something ?";
		translation [0,136] = "Floor is Lava";
		translation [0,137] = "Job done !";
		// Ids 138 and 139 are skipped, so descriptions start at 140, exactly 30 past their titles:
		// title 110 pairs with description 140, and title 137 with 167.
		translation [0,140] = "Complete the 1st world";
		translation [0,141] = "Complete the 2nd world";
		translation [0,142] = "Complete the 3rd world";
		translation [0,143] = "Complete the 4th world";
		translation [0,144] = "Complete the 5th world";
		translation [0,145] = "Complete the 6th world";
		translation [0,146] = "Complete the 7th world";
		translation [0,147] = "Complete the last world";
		// The star and cup descriptions (ids 148 to 156) follow titles 118 to 126 in the same
		// order.
		translation [0,148] = "Get a quarter of the stars";
		translation [0,149] = "Get half the stars";
		translation [0,150] = "Get 3 quarters of the stars";
		translation [0,151] = "Get all stars";
		translation [0,152] = "Get first cup";
		translation [0,153] = "Get a quarter of the cups";
		translation [0,154] = "Get half the cups";
		translation [0,155] = "Get 3 quarters of the cups";
		translation [0,156] = "Get all cups";
		translation [0,157] = "Save at least 10 Tetras (sum)";
		translation [0,158] = "Save at least 100 Tetras (sum)";
		translation [0,159] = "Save at least 200 Tetras (sum)";
		// These thresholds repeat the numbers in titles 127 to 131. Changing one means changing
		// the other, and the French entries too.
		translation [0,160] = "Walks over 1000 boxes (sum)";
		translation [0,161] = "Walks over 2500 boxes (sum)";
		translation [0,162] = "First transformation into tetromino";
		translation [0,163] = "Dead by fall before level explanation";
		translation [0,164] = "Change all Tetras in a level into tetrominos and lose...";
		// Ids 162 to 167 describe the single-event titles 132 to 137; id 167 is the trophy for
		// earning every other one.
		translation [0,165] = "Complete a level without any stars";
		translation [0,166] = "Burn all tetras in the same level";
		translation [0,167] = "Gain all other trophies";

		// Row 1 repeats the same id layout in French. Any id written in English must also be
		// written here, or French players get null for it.
		translation [1,0] = "";
		translation [1,1] = "Langue";
		translation [1,2] = "Jouer";
		translation [1,3] = "Options";
		translation [1,4] = "Crédits";
		translation [1,5] = "Monde";
		translation [1,6] = "Supprimer la progression";
		translation [1,7] = "Musiques";
		translation [1,8] = "Sons";
		translation [1,9] = "Niveau";
		// The French hints keep the same rich-text color tags. Accented characters are stored
		// directly, so the file has to be saved in an encoding that keeps them.
		translation [1,10] = "Déplacez le Tétra avec <color=yellow>les directions 'gauche/droite' (en rouge)</color> et grimper avec <color=yellow>le bouton 'grimper' (en rouge)</color> pour atteindre le portail de sortie. Les Tetras se déplacent de case en case.";
		translation [1,11] = "Les Tetras ne peuvent grimper que d'une hauteur d'une case. Utilisez <color=yellow>le bouton 'changement de Tétra' (en rouge)</color> pour choisir un autre Tétra. Vous n'avez besoin que d'un Tetra pour réussir le niveau.";
		translation [1,12] = "Utilisez <color=yellow>le bouton 'transformation' (en rouge)</color> pour changer votre Tétra en tétrominos sur lequel les autres Tétras pourront marcher. <color=yellow>Appuyez une fois pour choisir votre tranformation et une seconde fois pour valider</color>. Pour annuler, utilisez le bouton bleu.";
		translation [1,13] = "Changez 2 Tétras en tétrominos pour permettre au dernier de passer.";
		translation [1,14] = "Utilisez le bouton de transformation pour changer le Tétra en tétromino, puis <color=yellow>le bouton changement de forme (en rouge)</color> pour voir les différentes transformation possibles. Pour annuler, utilisez le bouton bleu. Les formes disponibles sont affichées en bas.";
		translation [1,15] = "Utilisez les transformations en S pour faire un escalier jusqu'au portail...";
		translation [1,16] = "Utilisez les transformation en I (barres verticales) pour créer un passage jusqu'au portail...";
		translation [1,17] = "";
		translation [1,18] = "";
		translation [1,19] = "";
		translation [1,20] = "Pendant la transformation (lorsqu'il est encore blanc) un tétrominos peut-être tourner à l'aide <color=yellow>des boutons de rotation</color>.";
		translation [1,21] = "En plus de pivoter les tétrominos, utilisez le mode miroir avec <color=yellow>le bouton miroir (en rouge)</color>.";
		translation [1,22] = "Vous pouvez sauter sur les petites plateformes.";
		translation [1,23] = "Si un Tétra tombe <color=yellow>de plus de 3 cases</color>, il se transformera en petit bloc.";
		translation [1,24] = "Certains Tétras sont endormis. Pour les utiliser, il faut d'abord les réveiller avec un autre personnage.";
		translation [1,25] = "Avec une bombe, vous pouvez annuler la transformation d'un Tétra. Utiliser <color=yellow>le bouton 'Annulation' (en rouge)</color> pour sélectionner le tetromino à changer en Tétra. Validez avec le même bouton en rouge. Pour revenir en arrière cliquez sur le bouton bleu.";
		translation [1,26] = "Utiliser <color=yellow>le bouton de changement de tétrominos (en rouge)</color> pour sélection le bon trétomino à annuler. Ne vous trompez pas...";
		translation [1,27] = "Descendez avec précaution...";
		translation [1,28] = "Lorsqu'un Tétra marche sur un bloc de <color=yellow>lave</color>, il se transformera en petit bloc.";
		translation [1,29] = "Si un Tétra marche sur la <color=yellow>glace</color>, il glissera jusqu'au bout du chemin.";
		// As in row 0, ids 30 to 33 are written out of order.
		translation [1,34] = "Certains portail ne peuvent être activé que par certain Tetra. Regardez <color=yellow>la couleur du portail</color>.";
		translation [1,35] = "";
		translation [1,36] = "Le Tétra blanc <color=yellow>ne peut pas grimper</color>, créez-lui un chemin plat jusqu'au portail.";
		translation [1,37] = "Si un Tétra touche <color=yellow>un inverseur de gravité</color>, sa propre gravité sera inversée ! Attention au Tétra s'il tombe de plus de 3 cases.";
		translation [1,38] = "";
		translation [1,32] = "";
		translation [1,33] = "";
		translation [1,39] = "Statistiques";
		// The statistic labels use French spacing before the colon.
		translation[1,40] = "Temps de jeu :";
		translation[1,41] = "Déplacement :";
		translation[1,42] = "Saut :";
		translation[1,43] = "Changement de tétras :";
		translation[1,44] = "Transformations en tétrominos :";
		translation[1,45] = "Rotation de tétrominos :";
		translation[1,46] = "Mode mirroir de tétrominos :";
		translation[1,47] = "Transformations en bloc simple (feu ou chute) :";
		translation[1,48] = "Reveil de Tétras : ";
		translation[1,49] = "Niveaux recommencés : ";
		translation[1,50] = "Niveaux finis (cumul) :";
		translation[1,51] = "Etoiles recupérées (cumul) :";
		translation[1,52] = "Coupes recupérées (cumul) :";
		translation[1,53] = "Tétras sauvés (cumul) :";

		// The demo, shop and store texts use the same ids as the English ones. The French price
		// strings 68 to 70 list euro prices only.
		translation [1, 59] = "Merci d'avoir joué à la démo ! Vous appréciez Tetra's Escape ? Acheter la version complète et découvrez 64 niveaux avec des nouveaux défis à relever!";
		translation [1, 60] = "Quitter";
		translation [1, 30] = "Joystick";
		translation [1, 31] = "Boutons";
		translation [1, 61] = "Acheter les autres niveaux (64)";
		translation [1, 62] = "Bloqué(e) ? Passez au niveau suivant ?";
		translation [1, 63] = "Crédit(s) : ";
		translation [1, 64] = "Confirmer";
		translation [1, 65] = "Acheter des crédits au magasin ?";
		translation [1, 66] = "Magasin";
		translation [1, 67] = "Code pour le jeu complet :";
		translation [1, 68] = "5 crédits (0.79€)";
		translation [1, 69] = "Version complète avec 64 niveaux (2.99€)";
		translation [1, 70] = "Version complète sans publicités avec 64 niveaux (3.49€)";
		translation [1, 71] = "Si vous êtes bloqué(e), vous pouvez passer au niveau suivant grâce au bouton niveau suivant (en rouge)";
		translation [1, 72] = "!!! Les prix peuvent varier selon votre pays / devise !!!";

		translation [1, 73] = "Saisissez votre nom";
		translation [1, 74] = "Changer votre nom";
		translation [1, 75] = "Si vous aimez ce jeu, merci de le noter et de le commenter :";
		translation [1, 76] = "Aller sur le Store";
		translation [1, 77] = "Découvrez d'autres jeux d'cymevo :";
		translation [1, 78] = "Aller sur le Store";
		translation [1, 79] = "Mes Stats sur 'TETRA's Escape', ";
		translation [1, 80] = "Progression sur 'TETRA's Escape'";
		translation [1, 81] = "Autres Jeux";
		translation [1, 82] = "Partager";
		translation [1, 83] = "Espace";
		translation [1, 84] = "Entrée";
		translation [1, 85] = "Suppr";
		translation [1, 86] = "Echap";
		translation [1, 87] = "Succès";
		// The credit lines keep the same tabs, newlines and color tag as the English ones, so both
		// languages lay out the same way.
		translation [1, 88] = "<color=#332A1EFF>Par</color>\nPaul 'cymevo' MERCIER";
		translation [1, 89] = "<color=#332A1EFF>Graphismes par</color>";
		translation [1, 90] = "<color=#332A1EFF>Son par</color> \n\t\tMarc DUVAL\n\t\t\t\twww.sound-artist.example";
		translation [1, 91] = "<color=#332A1EFF>Musique par</color>\n\t\tMELODYMAKER\n\t\t\t\twww.freesound.org";

		// Language code for row 1, in lower case, while row 0's code is capitalised.
		translation [1, 100] = "fr";
		// The trophy titles, and the descriptions below them, keep the English offsets 110 and
		// 140, so trophy ids resolve in both languages.
		translation [1,110] = "Monde 1";
		translation [1,111] = "Monde 2";
		translation [1,112] = "Monde 3";
		translation [1,113] = "Monde 4";
		translation [1,114] = "Monde 5";
		translation [1,115] = "Monde 6";
		translation [1,116] = "Monde 7";
		translation [1,117] = "Monde 8 - Fin";
		translation [1,118] = "Etoiles - 25%";
		translation [1,119] = "Etoiles - 50%";
		translation [1,120] = "Etoiles - 75%";
		translation [1,121] = "Etoiles - 100%";
		translation [1,122] = "Première coupe";
		translation [1,123] = "Coupes - 25%";
		translation [1,124] = "Coupes - 50%";
		translation [1,125] = "Coupes - 75%";
		translation [1,126] = "Coupes - 100%";
		translation [1,127] = "10 Tétras sauvés";
		translation [1,128] = "100 Tétras sauvés";
		translation [1,129] = "200 Tétras sauvés";
		translation [1,130] = "1000 bornes";
		translation [1,131] = "2500 bornes";
		translation [1,132] = "C'est le jeu";
		translation [1,133] = "Mort Précoce";
		translation [1,134] = "Et maintenant ?";
		translation [1,135] = "Rien oublié ?";
		translation [1,136] = "Sol brûlant";
		translation [1,137] = "Ca, c'est fait !";
		translation [1,140] = "Finir le 1er monde";
		translation [1,141] = "Finir le 2ème monde";
		translation [1,142] = "Finir le 3ème monde";
		translation [1,143] = "Finir le 4ème monde";
		translation [1,144] = "Finir le 5ème monde";
		translation [1,145] = "Finir le 6ème monde";
		translation [1,146] = "Finir le 7ème monde";
		translation [1,147] = "Finir le dernier monde";
		translation [1,148] = "Obtenir le quart des étoiles";
		translation [1,149] = "Obtenir la moitié des étoiles";
		translation [1,150] = "Obtenir les trois-quarts des étoiles";
		translation [1,151] = "Obtenir toutes les étoiles";
		translation [1,152] = "Obtenir une première coupe";
		translation [1,153] = "Obtenir le quart des coupes";
		translation [1,154] = "Obtenir la moitié des coupes";
		translation [1,155] = "Obtenir les trois-quarts des coupes";
		translation [1,156] = "Obtenir toutes les coupes";
		translation [1,157] = "Sauver au moins 10 Tétras (cumulés)";
		translation [1,158] = "Sauver au moins 100 Tétras (cumulés)";
		translation [1,159] = "Sauver au moins 200 Tétras (cumulés)";
		translation [1,160] = "Marcher sur au moins 1000 cases (cumulées)";
		translation [1,161] = "Marcher sur au moins 2500 cases (cumulées)";
		translation [1,162] = "Faire sa première transformation en tétromino";
		translation [1,163] = "Mort par chute avant le niveau prévu";
		translation [1,164] = "Changez tous les Tétras en tétrominos dans le même niveau et perdre";
		translation [1,165] = "Finir un niveau sans obtenir d'étoile ";
		translation [1,166] = "Brûler tous les Tétras dans le même niveau";
		// Last entry written; ids 168 to 999 stay null in every row.
		translation [1,167] = "Obtenir tous les autres trophées";

	}
	/// <summary>
	/// Looks up one string, reading the language from the save state on each call. A language
	/// change therefore applies to the next lookup without reloading the table, but labels already
	/// set are not refreshed.
	/// </summary>
	public string getTranslation(int index){
		// SaveManager.instance must exist. For example, language 1 with index 2 returns the French
		// play label.
		return translation[SaveManager.instance.saveState.language, index];
	}

}
