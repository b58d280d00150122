/// <summary>
/// One condition on a question variant: Query uses Question and Edition, the alternative number
/// answered to that 1-based question, and Points uses Ending; unused fields stay zero.
/// </summary>
public struct Requirement
{
    public RequirementType Type;
    public int Question;
    public int Edition;
    public int Ending;

    public Requirement(RequirementType Type, int Question, int Edition)
    {
        this.Type = Type;
        this.Question = Question;
        this.Edition = Edition;
        Ending = 0;
    }

    public Requirement(RequirementType Type, int Ending)
    {
        this.Type = Type;
        this.Question = 0;
        this.Edition = 0;
        this.Ending = Ending;
    }
}
