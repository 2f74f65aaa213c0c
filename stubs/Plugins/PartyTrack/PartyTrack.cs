// Stand-in for the PartyTrack ad-tracking SDK: nothing is tracked or sent anywhere.
public static class PartyTrack
{
    public static void Level(string level)
    {
    }
}
