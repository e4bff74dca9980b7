/// <summary>
/// FuzzBuzz.MoonBug under its plain name, for the files that do not import FuzzBuzz.
/// </summary>
public class MoonBug : FuzzBuzz.MoonBug
{
}
