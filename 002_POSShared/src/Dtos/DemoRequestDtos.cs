/*
 * Shapes for listing and handling demo requests: a page of rows with a total count, one request
 * row, an activity entry, a status-and-notes update, and an email subject and message.
 */
namespace POS.Shared.Dtos;

public class DemoRequestPageDto
{
    public List<DemoRequestDto> Items { get; set; } = [];
    public int TotalCount { get; set; }
    /// <summary>
    /// PageNumber defaults to 1 and PageSize to 20, so a page object that sets neither reports page
    /// 1 with a size of 20.
    /// </summary>
    public int PageNumber { get; set; } = 1;
    public int PageSize { get; set; } = 20;
}

// Row type of DemoRequestPageDto; not named by any caller yet.
public class DemoRequestDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string BusinessName { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string PhoneNumber { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
}

public class DemoRequestActivityDto
{
    public int Id { get; set; }
    public string Action { get; set; } = string.Empty;
    public string Detail { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
}

public class DemoRequestUpdateDto
{
    public string Status { get; set; } = string.Empty;
    public string Notes { get; set; } = string.Empty;
}

public class DemoDetailsEmailDto
{
    public string Subject { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
}
