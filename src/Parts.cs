/// <summary>
/// One part of the parts list: its name, which is also its image name, and whether it can be flipped.
/// </summary>
public class Parts
{
    public string Name { get; private set; }
    public bool BoolReversal { get; private set; }

    public Parts(string name, bool boolReversal)
    {
        Name = name;
        BoolReversal = boolReversal;
    }
}
