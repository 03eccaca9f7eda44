#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line 1 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using SignalAdmin;

#line default
#line hidden
    #nullable restore
    #line 2 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Http;

#line default
#line hidden
    #nullable restore
    #line 3 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System.Security.Claims;

#line default
#line hidden
    #nullable restore
    #line 4 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Authentication;

#line default
#line hidden
    #nullable restore
    #line 5 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System.Security.Claims;

#line default
#line hidden
    #nullable restore
    #line 6 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"

#line default
#line hidden
    #nullable restore
    #line 7 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System.IdentityModel.Tokens.Jwt;

#line default
#line hidden
    #nullable restore
    #line 8 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System.Text.Json;

#line default
#line hidden
    #nullable restore
    #line 9 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.Extensions.Configuration;

#line default
#line hidden
    #nullable restore
    #line 10 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Authentication.Cookies;

#line default
#line hidden
    #nullable restore
    #line 11 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System;

#line default
#line hidden
    #nullable restore
    #line 12 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System.Runtime.Loader;

#line default
#line hidden
    #nullable restore
    #line 13 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Mvc.Razor;

#line default
#line hidden
    #nullable restore
    #line 14 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Mvc;

#line default
#line hidden
    #nullable restore
    #line 15 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

#line default
#line hidden
    #nullable restore
    #line 16 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Mvc.Abstractions;

#line default
#line hidden
    #nullable restore
    #line 17 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Razor;

#line default
#line hidden
    #nullable restore
    #line 18 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Mvc.TagHelpers;

#line default
#line hidden
    #nullable restore
    #line 19 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System.Linq.Expressions;

#line default
#line hidden
    #nullable restore
    #line 22 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.Extensions.Options;

#line default
#line hidden
    #nullable restore
    #line 23 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System.Net.Http;

#line default
#line hidden
    #nullable restore
    #line 24 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System.Security.Cryptography;

#line default
#line hidden
    #nullable restore
    #line 25 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"

#line default
#line hidden
    #nullable restore
    #line 26 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System.ComponentModel;

#line default
#line hidden
    #nullable restore
    #line 29 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Newtonsoft.Json;

#line default
#line hidden
    #nullable restore
    #line 30 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System.ComponentModel.DataAnnotations;

#line default
#line hidden
    #nullable restore
    #line 31 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.Extensions.Logging;

#line default
#line hidden
    #nullable restore
    #line 32 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Http.Features;

#line default
#line hidden
    #nullable restore
    #line 35 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Mvc.TagHelpers;

#line default
#line hidden
    #nullable restore
    #line 37 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Authentication.OpenIdConnect;

#line default
#line hidden
    #nullable restore
    #line 38 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Mvc;

#line default
#line hidden
    #nullable restore
    #line 39 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Authentication;

#line default
#line hidden
    #nullable restore
    #line 40 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Authentication.Cookies;

#line default
#line hidden
    #nullable restore
    #line 41 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.IdentityModel.Protocols.OpenIdConnect;

#line default
#line hidden
    #nullable restore
    #line 42 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Authorization;

#line default
#line hidden
    #nullable restore
    #line 43 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Authorization.Policy;

#line default
#line hidden
    #nullable restore
    #line 44 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.Extensions.Caching.Memory;

#line default
#line hidden
    #nullable restore
    #line 45 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Http;

#line default
#line hidden
    #nullable restore
    #line 46 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.DataProtection;

#line default
#line hidden
    #nullable restore
    #line 47 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.Extensions.Hosting;

#line default
#line hidden
    #nullable restore
    #line 48 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Diagnostics;

#line default
#line hidden
    #nullable restore
    #line 49 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.StaticFiles;

#line default
#line hidden
    #nullable restore
    #line 50 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Routing;

#line default
#line hidden
    #nullable restore
    #line 51 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System.Text.Encodings.Web;

#line default
#line hidden
    #nullable restore
    #line 52 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"

#line default
#line hidden
    #nullable restore
    #line 53 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.Http.Extensions;

#line default
#line hidden
    #nullable restore
    #line 54 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.CSharp.RuntimeBinder;

#line default
#line hidden
    #nullable restore
    #line 55 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"

#line default
#line hidden
    #nullable restore
    #line 56 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System;

#line default
#line hidden
    #nullable restore
    #line 57 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using Microsoft.AspNetCore.WebUtilities;

#line default
#line hidden
    #nullable restore
    #line 58 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"

#line default
#line hidden
    #nullable restore
    #line 59 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"

#line default
#line hidden
    #nullable restore
    #line 60 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System.Threading.Tasks;

#line default
#line hidden
    #nullable restore
    #line 62 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\_ViewImports.cshtml"
    using System.Net.Http.Json;

#line default
#line hidden
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Msfields/Index.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Msfields_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-controller", "Msfields", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-action", "Create", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_2 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("btn bg-gradient-primary"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper;
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            ViewData["Title"] = "Ms Field";
            
            #nullable restore
#line 2 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\Msfields\Index.cshtml"
  
    Layout = "~/Views/Shared/_LayoutAdmin.cshtml";

#line default
#line hidden
            #nullable disable
            WriteLiteral(@"<!-- Content Header (Page header) -->
<section class=""content-header"">
    <div class=""container-fluid"">
        <div class=""row mb-2"">
            <div class=""col-sm-6"">
                <h1>Advanced Form</h1>
            </div>
            <div class=""col-sm-6"">
                <ol class=""breadcrumb float-sm-right"">
                    <li class=""breadcrumb-item""><a href=""#"">MS Field</a></li>
                    <li class=""breadcrumb-item active"">Index</li>
                </ol>
            </div>
        </div>
    </div><!-- /.container-fluid -->
</section>

<!-- Main content -->
<section class=""content"">
    <div class=""container-fluid"">
        <!-- SELECT2 EXAMPLE -->
        <div class=""card card-default"">
            <div class=""card-header"">
                ");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("a", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "059c7f3c3c1f7318bf9f58b7f7db7c209ad717162cbb1a4f24ef2dd97f767bda5088", async() => {
                WriteLiteral("<i class=\"fas fa-plus\"></i> Create New");
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper);
#nullable restore
#line 12 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\Msfields\Index.cshtml"
__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Controller = (string)__tagHelperAttribute_0.Value;

#line default
#line hidden
#nullable disable
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
#nullable restore
#line 12 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\Msfields\Index.cshtml"
__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Action = (string)__tagHelperAttribute_1.Value;

#line default
#line hidden
#nullable disable
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_2);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral(@"

                <div class=""card-tools"">
                    <button type=""button"" class=""btn btn-tool"" data-card-widget=""collapse"">
                        <i class=""fas fa-minus""></i>
                    </button>
                    <button type=""button"" class=""btn btn-tool"" data-card-widget=""remove"">
                        <i class=""fas fa-times""></i>
                    </button>
                </div>
            </div>
            <!-- /.card-header -->

            <div class=""card-body"">
                <table id=""table-msfields"" class=""table table-bordered table-striped"">
                    <thead>
                        <tr>
                            <th scope=""col"">#</th>
                            <th scope=""col"">Field Key</th>
                            <th scope=""col"">Field Text</th>
                            <th scope=""col"">Field Value</th>
                            <th scope=""col"">Description</th>
                            <th scope=""col"">Sequance</th>
  ");
            WriteLiteral(@"                          <th scope=""col"">Status</th>
                            <th scope=""col"">Action</th>
                        </tr>
                    </thead>
                    <tbody>
                    </tbody>
                </table>

            </div>
            <!-- /.card-body -->
            <div class=""card-footer"">
            </div>
        </div>
    </div>
    <!-- /.container-fluid -->
</section>
<!-- /.content -->

<script>
    let  currentPagingType = getPagingType();
    const lengthDefault = 10;
    var WebUrl = """);
#nullable restore
#line 101 "D:\KERJA\Project_Baru\SignalDesk\SignalAdmin\Views\Msfields\Index.cshtml"
             Write(ViewBag.WebUrl);

#line default
#line hidden
#nullable disable
            WriteLiteral(@""";

    $(document).ready(function () {

        $(window).on(""load"", function(){
            setTimeout(function(){
                initDataTable()
            }, 200);
        });

        $(window).on('resize', function () {
               let newPagingType = window.innerWidth <= 699 ? ""simple"" : ""full_numbers"";
              if(newPagingType !== currentPagingType)
              {
                let dt = $('#table-msfields').DataTable();
                dt.destroy();

                    $(""#table-msfields"").empty().html(`
                     <thead>
                          <tr>
                              <th scope=""col"">#</th>
                              <th scope=""col"">Field Key</th>
                              <th scope=""col"">Field Text</th>
                              <th scope=""col"">Field Value</th>
                              <th scope=""col"">Description</th>
                              <th scope=""col"">Sequance</th>
                              <th scope=""col"">Status");
            WriteLiteral(@"</th>
                              <th scope=""col"">Action</th>
                          </tr>
                      </thead>
                  `);
                  currentPagingType = newPagingType;
                  initDataTable();
              }else{
                    var table = $('#table-msfields').DataTable();
                    table.columns.adjust().draw();
              }
        });

    })

    function initDataTable(){
           $('#table-msfields').DataTable({
              ""dom"": ""<'row'<'col-md-6'l><'col-md-6'f>>"" +
                  ""<'row'<'col-md-6'B>>"" +
                  ""<'row'<'col-sm-12'tr>>"" +
                  ""<'row'<'col-sm-12 col-md-5'i><'col-sm-12 col-md-7'p>>"",
             ""buttons"": [
                  ""copy"",
                  {
                      extend: 'csvHtml5',
                      text: 'CSV',
                      action: function (e, dt, button, config) {
                             let visibleColumns =  dt.columns(':visible').indexes().toArray();
                          if(getPagingType() === ""simple""){
                              visibleColumns = dt.columns().indexes().toArray();
                          }

                          $.ajax({
           ");
            WriteLiteral(@"                   url: WebUrl + ""/Msfields/GetDataPaging"",
                              type: ""GET"",
                              data: {
                                  draw: 1,
                                  start: 0,
                                  length: -1,
                                  searchValue: $('#table-msfields_filter input').val() || ""null"",
                                  sortColumn: dt.order()[0] ? dt.settings().init().columns[dt.order()[0][0]].data : """",
                                  sortDirection: dt.order()[0] ? dt.order()[0][1] : ""asc"",
                                  getAllData: true
                              },
                              success: function (response) {
                                  let csvContent = ""data:text/csv;charset=utf-8,"";
                                  let headers = [""No"", ""Field Key"", ""Field Text"", ""Field Value"", ""Description"", ""Sequance"", ""Status""];

                                  csvContent += headers.filter((_, index) => visibleColumns.includes(index)).join("","") + ""\n"";

                                  r");
            WriteLiteral(@"esponse.data.forEach((item, index) => {
                                      let row = [
                                          index + 1,
                                          item.field_key,
                                          item.field_text,
                                          item.field_value,
                                          item.description,
                                          item.seq,
                                          item.status
                                      ];
                                      csvContent += row.filter((_, idx) => visibleColumns.includes(idx)).map(value => '""' + String(value ?? """").replace(/""/g, '""""') + '""').join("","") + ""\n"";
                                  });

                                  let encodedUri = encodeURI(csvContent).replace(/#/g, ""%23"");
                                  let link = document.createElement(""a"");
                                  link.setAttribute(""href"", encodedUri);
                                  link.setAttribute(""download"", ""MsField.csv"");
                                  document.body.appendChild(link);
                                  link.click();
                                  document" +
                                    ".body.removeChild(link);\r\n                              }\r\n                          });\r\n                      }\r\n                  },\r\n                  {\r\n                      extend: \'excelHtml5\',\r\n                      text: \'Excel\',\r\n                      action: function (e, dt, button, config) {\r\n                             let visibleColumns =  dt.columns(\':visible\').indexes().toArray();\r\n                          if(getPagingType() === \"simple\"){\r\n                              visibleColumns = dt.columns().indexes().toArray();\r\n                          }\r\n\r\n                          $.ajax({\r\n                              url: WebUrl + \"/Msfields/GetDataPaging\",\r\n                              type: \"GET\",\r\n                              data: {\r\n                                  draw: 1,\r\n                                  start: 0,\r\n                                  length: -1,\r\n                                  searchValue: $(\'#table-msfields_filter input\').val() || \"null\",\r\n                                  sortColumn: dt.order()[0] ? dt.settings().init().columns[dt.order()[0][0]].data : \"\",\r\n                      " +
                                    @"            sortDirection: dt.order()[0] ? dt.order()[0][1] : ""asc"",
                                  getAllData: true
                              },
                              success: function (response) {
                                  let formatted = response.data.map((item, index) => ({
                                      ""#"": index + 1,
                                      ""Field Key"": item.field_key,
                                      ""Field Text"": item.field_text,
                                      ""Field Value"": item.field_value,
                                      ""Description"": item.description,
                                      ""Sequence"": item.seq,
                                      ""status"": item.status
                                  }));

                                  let columns = Object.keys(formatted[0] || {});
                                  let filteredData = formatted.map(row => {
                                      let newRow = {};
                                      columns.forEach((col, idx) => {
                                          i");
            WriteLiteral(@"f (visibleColumns.includes(idx)) {
                                              newRow[col] = row[col];
                                          }
                                      });
                                      return newRow;
                                  });

                                  let wb = XLSX.utils.book_new();
                                  let ws = XLSX.utils.json_to_sheet(filteredData);
                                  XLSX.utils.book_append_sheet(wb, ws, ""Data"");
                                  XLSX.writeFile(wb, ""MsField.xlsx"");
                              }
                          });
                      }
                  },
                  {
                      extend: 'pdfHtml5',
                      text: 'PDF',
                      action: function (e, dt, button, config) {
                             let visibleColumns =  dt.columns(':visible').indexes().toArray();
                          if(getPagingType() === ""simple""){
                              visibleColumns = dt.columns().indexes().toArray();
                          }

                          $.ajax({
                              url: WebUrl + ""/Msfields/GetData");
            WriteLiteral(@"Paging"",
                              type: ""GET"",
                              data: {
                                  draw: 1,
                                  start: 0,
                                  length: -1,
                                  searchValue: $('#table-msfields_filter input').val() || ""null"",
                                  sortColumn: dt.order()[0] ? dt.settings().init().columns[dt.order()[0][0]].data : """",
                                  sortDirection: dt.order()[0] ? dt.order()[0][1] : ""asc"",
                                  getAllData: true
                              },
                              success: function (response) {
                                  let doc = new window.jspdf.jsPDF('l', 'mm', 'a4');
                                  let pageWidth = doc.internal.pageSize.getWidth();
                                  let title = ""MsField"";
                                  let titleWidth = doc.getTextWidth(title);
                                  let centerX = (pageWidth - titleWidth) / 2;

                                  doc.setFont");
            WriteLiteral(@"Size(12);
                                  doc.text(title, centerX, 16);

                                  let data = response.data.map((item, index) => [
                                      index + 1,
                                      item.field_key,
                                      item.field_text,
                                      item.field_value,
                                      item.description,
                                      item.seq,
                                      item.status
                                  ]);

                                  let headers = [
                                      [""#"", ""Field Key"", ""Field Text"", ""Field Value"", ""Description"", ""Sequence"", ""Status""]
                                  ];

                                  let filteredHeaders = headers[0].filter((_, idx) => visibleColumns.includes(idx));
                                  let filteredData = data.map(row => row.filter((_, idx) => visibleColumns.inc" +
                                    @"ludes(idx)));

                                  doc.autoTable({
                                      head: [filteredHeaders],
                                      body: filteredData,
                                      startY: 25,
                                      styles: { fontSize: 9, cellPadding: 1.5, overflow: 'linebreak' },
                                      headStyles: { fillColor: [41, 128, 185], textColor: 255, fontStyle: 'bold' },
                                      alternateRowStyles: { fillColor: [240, 240, 240] },
                                      columnStyles: {
                                          0: { cellWidth: '5%' },
                                          1: { cellWidth: '10%' },
                                          2: { cellWidth: '15%' },
                                          3: { cellWidth: '10%' },
                                          4: { cellWidth: '15%' },
                                          5: { cellWidth: '15%' },
                                          6: { cellWidth: '25%' }
                                      }
                                  });

                                  doc.save(""MsField.pdf"");
                              }
                          });
                      }
                  },
                  ""print"",
                  {
                      extend: ""colvis"",
                      ");
            WriteLiteral(@"text: ""Column Visibility""
                  },
              ],
              processing: true,
              serverSide: true,
              ajax: {
                  ""url"": WebUrl + ""/Msfields/GetDataPaging"",
                  ""type"": ""GET"",
                  ""data"": function (d) {
                      d.draw = d.draw;
                      d.start = d.start;
                      d.length = d.length;
                      d.searchValue = d.search.value ? d.search.value : ""null"";
                      d.sortColumn = d.columns[d.order[0].column].data;
                      d.sortDirection = d.order[0].dir;
                  },
                  ""dataSrc"": function (json) {
                      return json.data;
                  },
                  error: function () {
                      if ($.fn.DataTable.isDataTable('#table-msfields')) {
                          let dt = $('#table-msfields').DataTable();
                          dt.destroy();
                          $('#table-msfields tbody').empty();
                      }
                      $('#table-msfields_processing').hide();
              " +
                    @"    }
              },
              columns: [
                  {
                      data: ""id"",
                      render: function (data, type, row, meta) {
                          var page = meta.settings._iDisplayStart / meta.settings._iDisplayLength;
                          var rowNumber = (page * meta.settings._iDisplayLength) + meta.row + 1;
                          return rowNumber;
                      }
                  },
                  { data: ""field_key"" },
                  { data: ""field_text"" },
                  { data: ""field_value"" },
                  { data: ""description"" },
                  { data: ""seq"" },
                  { data: ""status"" },
                  {
                      data: ""id"",
                      render: function (data) {
                          return `<a href=""${WebUrl}/Msfields/Edit/${data}""> <i class=""fas fa-edit""></i></a>`;
                      }
                  }
              ],
              lengthChange: true,
              pageLength: lengthDefault,
              autoWidth: false,
              responsive: true,
              scrollCollapse: true,
              fixedHeader: true,
              scrollY: ""530px"",
              " +
                    @"scrollX: true,
              pagingType:  currentPagingType
          }).buttons().container().appendTo('#example-divisi_wrapper .col-md-6:eq(0)');
    }

     function getPagingType() {
        return window.innerWidth <= 699 ? ""simple"" : ""full_numbers"";
    }
</script>
");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
