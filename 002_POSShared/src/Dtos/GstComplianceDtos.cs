/*
 * Shapes for a compliance period with its status and update time, a reason for moving a period
 * between states, and a Gstr2b import that names a period and a file; the import result declares
 * no properties.
 */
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
    public string Reason { get; set; } = string.Empty;
}

public class Gstr2bImportDto
{
    public string Period { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
}

public class Gstr2bImportResultDto
{
}
