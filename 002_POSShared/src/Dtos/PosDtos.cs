namespace POS.Shared.Dtos;
