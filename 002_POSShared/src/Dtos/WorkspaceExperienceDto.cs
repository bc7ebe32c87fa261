/*
 * A business profile code and the list of feature codes that are switched on.
 */
namespace POS.Shared.Dtos;

public class WorkspaceExperienceDto
{
    public string BusinessProfileCode { get; set; } = string.Empty;
    public List<string> EnabledFeatureCodes { get; set; } = [];
}
