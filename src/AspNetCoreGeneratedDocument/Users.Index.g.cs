#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    #line default
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Users/Index.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Users_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-controller", "Users", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-action", "Create", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_2 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("btn bg-gradient-primary"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        #pragma warning disable 0649
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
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
#nullable restore
#line (1,2)-(3,36) 1 "C:\Users\Quatator\Songs\SignalAlert\SignalAdmin\Views\Users\Index.cshtml"

    ViewData["Title"] = "Petugas";
    Layout = "~/Views/Shared/_LayoutAdmin.cshtml";

#line default
#line hidden
#nullable disable
            WriteLiteral(@"<!-- Content Header (Page header) -->
<section class=""content-header"">
    <div class=""container-fluid"">
        <div class=""row mb-2"">
            <div class=""col-sm-6"">
                <h1>Petugas</h1>
            </div>
            <div class=""col-sm-6"">
                <ol class=""breadcrumb float-sm-right"">
                    <li class=""breadcrumb-item""><a href=""#"">Petugas</a></li>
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
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("a", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "39bb51b80ff77cb63b33b14e704e93674f18c092d7f5a418983a267e51c565d95059", async() => {
                WriteLiteral("<i class=\"fas fa-plus\"></i> Tambah");
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Controller = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Action = (string)__tagHelperAttribute_1.Value;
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
                <table id=""table-users"" class=""table table-bordered table-striped"">
                    <thead>
                        <tr>
                            <th scope=""col"">#</th>
                            <th scope=""col"">Nama Petugas</th>
                            <th scope=""col"">Email</th>
                            <th scope=""col"">Telepon</th>
                            <th scope=""col"">Role</th>
                            <th scope=""col"">Status</th>
                    ");
            WriteLiteral(@"        <th scope=""col"">Tanggal</th>
                            <th scope=""col"">Aksi</th>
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
#line (101,23)-(101,33) 1 "C:\Users\Quatator\Songs\SignalAlert\SignalAdmin\Views\Users\Index.cshtml"
Write(ViewBag.WebUrl);

#line default
#line hidden
#nullable disable
            WriteLiteral(@""";

    $(document).ready(function () {
       initDataTable();

        $(window).on('resize', function () {
         let newPagingType = window.innerWidth <= 699 ? ""simple"" : ""full_numbers"";
         if (newPagingType !== currentPagingType) {
            let dt = $('#table-users').DataTable();
            dt.destroy();

            $('#table-users').empty().html(`
                <thead>
                    <tr>
                        <th>No</th>
                        <th>Nama Petugas</th>
                        <th>Email</th>
                        <th>Telepon</th>
                        <th>Role</th>
                        <th>Status</th>
                        <th>Tanggal</th>
                        <th>Aksi</th>
                    </tr>
                </thead>
            `);

            currentPagingType = newPagingType;
            initDataTable();
            } else {
                let dt = $('#table-users').DataTable();
                dt.columns.adjust()");
            WriteLiteral(@".draw();
            }
        });
    });

    function initDataTable(){
        $('#table-users').DataTable({
              dom: ""<'row'<'col-md-6'l><'col-md-6'f>>"" +
                ""<'row'<'col-md-6'B>>"" +
                ""<'row'<'col-sm-12'tr>>"" +
                ""<'row'<'col-sm-12 col-md-5'i><'col-sm-12 col-md-7'p>>"",
            buttons: [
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
                            url: WebUrl + ""/Users/GetDataPaging"",
                            type: ""GET"",
                            data: {
                                draw: 1,
");
            WriteLiteral(@"                                start: 0,
                                length: -1,
                                searchValue: $('#table-users_filter input').val() || ""null"",
                                sortColumn: dt.order()[0] ? dt.settings().init().columns[dt.order()[0][0]].data : """",
                                sortDirection: dt.order()[0] ? dt.order()[0][1] : ""asc"",
                                getAllData: true
                            },
                            success: function (response) {
                                let csvContent = ""data:text/csv;charset=utf-8,"";
                                let headers = [""No"", ""Nama Petugas"", ""Email"", ""Telepon"", ""Role"", ""Status"", ""Tanggal""];

                                csvContent += headers.filter((_, index) => visibleColumns.includes(index)).join("","") + ""\n"";

                                response.data.forEach((item, index) => {
                                    let row = [
                                    ");
            WriteLiteral(@"    index + 1,
                                        item.username,
                                        item.email,
                                        item.telepon,
                                        item.role,
                                        item.status_text,
                                        item.created_at_formatted
                                    ];
                                    csvContent += row.filter((_, idx) => visibleColumns.includes(idx)).map(value => '""' + String(value ?? """").replace(/""/g, '""""') + '""').join("","") + ""\n"";
                                });

                                let encodedUri = encodeURI(csvContent).replace(/#/g, ""%23"");
                                let link = document.createElement(""a"");
                                link.setAttribute(""href"", encodedUri);
                                link.setAttribute(""download"", ""Petugas.csv"");
                                document.body.appendChild(link);
                                link.click();
                                document.body.removeChi");
            WriteLiteral(@"ld(link);
                            }
                        });
                    }
                },
                {
                    extend: 'excelHtml5',
                    text: 'Excel',
                    action: function (e, dt, button, config) {
                         let visibleColumns =  dt.columns(':visible').indexes().toArray();
                        if(getPagingType() === ""simple""){
                            visibleColumns = dt.columns().indexes().toArray();
                        }

                        $.ajax({
                            url: WebUrl + ""/Users/GetDataPaging"",
                            type: ""GET"",
                            data: {
                                draw: 1,
                                start: 0,
                                length: -1,
                                searchValue: $('#table-users_filter input').val() || ""null"",
                                sortColumn: dt.order()[0] ? dt.settings().init().col");
            WriteLiteral(@"umns[dt.order()[0][0]].data : """",
                                sortDirection: dt.order()[0] ? dt.order()[0][1] : ""asc"",
                                getAllData: true
                            },
                            success: function (response) {
                                let formatted = response.data.map((item, index) => ({
                                    ""#"": index + 1,
                                    ""Nama Petugas"": item.username,
                                    ""Email"": item.email,
                                    ""Telepon"": item.telepon,
                                    ""Role"": item.role,
                                    ""Status"": item.status_text,
                                    ""Tanggal"": item.created_at_formatted
                                }));

                                let columns = Object.keys(formatted[0] || {});
                                let filteredData = formatted.map(row => {
                                    let newRo");
            WriteLiteral(@"w = {};
                                    columns.forEach((col, idx) => {
                                        if (visibleColumns.includes(idx)) {
                                            newRow[col] = row[col];
                                        }
                                    });
                                    return newRow;
                                });

                                let wb = XLSX.utils.book_new();
                                let ws = XLSX.utils.json_to_sheet(filteredData);
                                XLSX.utils.book_append_sheet(wb, ws, ""Data"");
                                XLSX.writeFile(wb, ""Petugas.xlsx"");
                            }
                        });
                    }
                },
                {
                    extend: 'pdfHtml5',
                    text: 'PDF',
                    action: function (e, dt, button, config) {
                         let visibleColumns =  dt.columns(':visible')");
            WriteLiteral(@".indexes().toArray();
                        if(getPagingType() === ""simple""){
                            visibleColumns = dt.columns().indexes().toArray();
                        }

                        $.ajax({
                            url: WebUrl + ""/Users/GetDataPaging"",
                            type: ""GET"",
                            data: {
                                draw: 1,
                                start: 0,
                                length: -1,
                                searchValue: $('#table-users_filter input').val() || ""null"",
                                sortColumn: dt.order()[0] ? dt.settings().init().columns[dt.order()[0][0]].data : """",
                                sortDirection: dt.order()[0] ? dt.order()[0][1] : ""asc"",
                                getAllData: true
                            },
                            success: function (response) {
                                let doc = new window.jspdf.jsPDF('l', 'mm', 'a");
            WriteLiteral(@"4');
                                let pageWidth = doc.internal.pageSize.getWidth();
                                let title = ""Petugas"";
                                let titleWidth = doc.getTextWidth(title);
                                let centerX = (pageWidth - titleWidth) / 2;

                                doc.setFontSize(12);
                                doc.text(title, centerX, 16);

                                let data = response.data.map((item, index) => [
                                    index + 1,
                                    item.username,
                                    item.email,
                                    item.telepon,
                                    item.role,
                                    item.status_text,
                                    item.created_at_formatted
                                ]);

                                let headers = [
                                    [""#"", ""Nama Petugas"", ""Email"", ""Tel");
            WriteLiteral(@"epon"", ""Role"", ""Status"", ""Tanggal""]
                                ];

                                let filteredHeaders = headers[0].filter((_, idx) => visibleColumns.includes(idx));
                                let filteredData = data.map(row => row.filter((_, idx) => visibleColumns.includes(idx)));

                                doc.autoTable({
                                    head: [filteredHeaders],
                                    body: filteredData,
                                    startY: 25,
                                    styles: { fontSize: 9, cellPadding: 1.5, overflow: 'linebreak' },
                                    headStyles: { fillColor: [41, 128, 185], textColor: 255, fontStyle: 'bold' },
                                    alternateRowStyles: { fillColor: [240, 240, 240] },
                                    columnStyles: {
                                        0: { cellWidth: '5%' },
                                        1: { cellWidth: '20%' },
");
            WriteLiteral(@"                                        2: { cellWidth: '15%' },
                                        3: { cellWidth: '15%' },
                                        4: { cellWidth: '15%' },
                                        5: { cellWidth: '15%' },
                                        6: { cellWidth: '15%' }
                                    }
                                });

                                doc.save(""Petugas.pdf"");
                            }
                        });
                    }
                },
                ""print"",
                {
                    extend: ""colvis"",
                    text: ""Column Visibility""
                },
            ],
            processing: true,
            serverSide: true,
            ajax: {
                url: WebUrl + ""/Users/GetDataPaging"",
                type: ""GET"",
                data: function (d) {
                    d.draw = d.draw;
                    d.start = d.start;
     ");
            WriteLiteral(@"               d.length = d.length;
                    d.searchValue = d.search.value ? d.search.value : ""null"";
                    d.sortColumn = d.columns[d.order[0].column].data;
                    d.sortDirection = d.order[0].dir;
                },
                dataSrc: function (json) {
                    return json.data;
                },
                error: function () {
                    if ($.fn.DataTable.isDataTable('#table-users')) {
                        let dt = $('#table-users').DataTable();
                        dt.destroy();
                        $('#table-users tbody').empty();
                    }
                    $('#table-users_processing').hide();
                }
            },
            columns: [
                {
                    data: ""id"",
                    render: function (data, type, row, meta) {
                        var page = meta.settings._iDisplayStart / meta.settings._iDisplayLength;
                        var rowNum");
            WriteLiteral(@"ber = (page * meta.settings._iDisplayLength) + meta.row + 1;
                        return rowNumber;
                    }
                },
                { data: ""username"" },
                { data: ""email"" },
                { data: ""telepon"" },
                { data: ""role"" },
                { data: ""status_text"" },
                { data: ""created_at_formatted"" },
                {
                    data: ""id"",
                    render: function (data) {
                        return `<a href=""${WebUrl}/Users/Update/${data}""> <i class=""fas fa-edit""></i></a>`;
                    }
                }
            ],
            lengthChange: true,
            pageLength: lengthDefault,
            autoWidth: false,
            responsive: true,
            scrollCollapse: true,
            scrollY: ""530px"",
            scrollX: true,
            pagingType:  currentPagingType
        }).buttons().container().appendTo('#table-users_wrapper .col-md-6:eq(0)');
        }

");
            WriteLiteral(@"
    function getPagingType() {
        return window.innerWidth <= 699 ? ""simple"" : ""full_numbers"";
    }
</script>
");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
