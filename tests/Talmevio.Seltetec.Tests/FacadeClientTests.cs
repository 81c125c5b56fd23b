/*
 * Checks that FacadeErrorHandler.Basic turns an error table in a reply into a plain Exception
 * carrying the error's message and code.
 */
using System;
using System.Data;
using Talmevio.Seltetec.Facade.Interface;
using Talmevio.Seltetec.Facade.Interface.Client.ErrorHandling;
using Xunit;

public class FacadeClientTests
{
    [Fact]
    public void ErrorTableOfReplyBecomesExceptionWithItsCode()
    {
        var errors = new DataTable("SeltetecErrorTable");
        errors.Columns.Add("Code", typeof(int));
        errors.Columns.Add("Properties", typeof(string));
        // The Properties XML supplies the Message property. The expected text appends the Code
        // column in parentheses, giving "Fund is closed (0)", and the code is also kept in Data.
        errors.Rows.Add(0, "<Properties><Property><Name>Message</Name><Value>Fund is closed</Value></Property></Properties>");
        var body = new DataSet();
        body.Tables.Add(errors);
        var requests = new FacadeRequestCollection { new FacadeRequest("seltetec:GetFund") };
        var responses = new FacadeResponseCollection { new FacadeResponse { Body = body } };

        var error = Assert.Throws<Exception>(() => FacadeErrorHandler.Basic.RaiseErrors(null, requests, responses));
        Assert.Equal("Fund is closed (0)", error.Message);
        Assert.Equal(0, error.Data["seltetec:ErrorCode"]);
    }
}
