/*
 * Contract that gives callers access to a held IServiceProvider instance.
 */
using System;

namespace Alvedor.Api.Shared.Contracts;

public interface IAlvedorServiceProviderFactory 
{
    IServiceProvider ServiceProvider { get; }
}
