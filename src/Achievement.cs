/// <summary>
/// Achievement identifiers, implicitly numbered from 0 in declaration order: PART1_LESHY is 5,
/// between STORY_PROGRESS_5 and STORY_PROGRESS_6, and NUM_ACHIEVEMENTS is 30, the count of entries
/// before it.
/// </summary>
public enum Achievement
{
    STORY_PROGRESS_1,
    STORY_PROGRESS_2,
    STORY_PROGRESS_3,
    STORY_PROGRESS_4,
    STORY_PROGRESS_5,
    PART1_LESHY,
    STORY_PROGRESS_6,
    PART2_GRIMORA,
    PART2_LESHY,
    PART2_P03,
    PART2_MAGNIFICUS,
    PART1_PROSPECTOR,
    PART1_ANGLER,
    PART1_TRAPPERTRADER,
    PART1_SPECIAL1,
    PART1_SPECIAL2,
    PART1_SPECIAL3,
    STORY_PROGRESS_7,
    PART3_ARCHIVIST,
    PART3_PHOTOGRAPHER,
    PART3_CANVAS,
    PART3_TELEGRAPHER,
    STORY_PROGRESS_8,
    STORY_PROGRESS_9,
    PART2_SPECIAL1,
    PART2_SPECIAL2,
    PART2_SPECIAL3,
    PART3_SPECIAL1,
    PART3_SPECIAL2,
    PART3_SPECIAL3,
    NUM_ACHIEVEMENTS
}
