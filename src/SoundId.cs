/*
 * Ids of the sound effects; each SoundData pairs one with a clip.
 */
namespace ObroVik
{
	public enum SoundId
	{
		ui_button,
		combo_on,
		hit_perfect,
		platform_break,
		hit_sides,
		score_line
	}
}
