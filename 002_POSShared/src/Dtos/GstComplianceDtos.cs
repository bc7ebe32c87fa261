namespace POS.Shared.Dtos;

public class GstCompliancePeriodDto
{
    public int Id { get; set; }
    public string Period { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public DateTime UpdatedAt { get; set; }
}

public class GstPeriodTransitionDto
{
    public int PeriodId { get; set; }
    public string TargetStatus { get; set; } = string.Empty;
    public string Reason { get; set; } = string.Empty;
}

public class Gstr2bImportDto
{
    public string Period { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public string ContentJson { get; set; } = string.Empty;
}

public class Gstr2bImportResultDto
{
    public int ImportedCount { get; set; }
    public int MatchedCount { get; set; }
    public int UnmatchedCount { get; set; }
}
