/*
 * Reads a customer name from an embedded JSON configuration and takes a lock keyed on that name.
 * Inside the lock it builds either a failed result for a blank name or a successful result holding
 * a new time-ordered UUID. It then prints the outcome.
 */
using Elladex.Core.Configuration.Extensions;
using Elladex.Core.Results;
using Elladex.Core.Semaphore;
using Elladex.Core.Strings;
using Elladex.Core.Uuid;
using FluentResults;
using Microsoft.Extensions.Configuration;

IConfiguration config = new ConfigurationBuilder().AddEmbeddedConfiguration("appsettings.json").Build();
// A missing setting becomes an empty string, which the whitespace check below turns into a
// failure.
string customer = config["Orders:Customer"] ?? string.Empty;
Console.WriteLine($"Customer from embedded JSON: {customer}");

Result<Guid> order;
// The using block releases the keyed lock before the result is printed.
using (await KeyedSemaphoreSlim.LockAsync(customer))
{
    order = customer.IsNullOrWhiteSpace()
                ? Result.Fail("no customer")
                : Uuid7.NewGuid().Ok();
}

Console.WriteLine(order.IsSuccess
                      ? $"Order {order.Value} for {customer.ToSnakeCase()}"
                      : $"Failed: {order.ErrorsToString()}");
