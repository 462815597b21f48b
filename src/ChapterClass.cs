/*
 * Holds a chapter's missions, its opened flag and its progress; the mission list starts empty.
 */
using System.Collections.Generic;

public class ChapterClass
{
    public List<MissionClass> Missions;
    public bool Opened;
    public float Progress;

    public ChapterClass()
    {
        Missions = new List<MissionClass>();
    }
}
