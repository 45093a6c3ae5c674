/*
 * Renders the approval admin page from a ContentApprovalWorkFlowPluginViewModel: two server-built
 * tables that map each page type and each folder to a definition chosen from
 * Model.ApprovalDefinitions, and a definitions tab whose rows come from the browser over AJAX.
 * Each mapping table sits in its own form posting to UpdateApprovalDefinitionsByPageAndFolders, so
 * index-based field names carry the edited list back through model binding. One shared modal adds
 * or edits a definition. Its browser-side step and reviewer numbers, kept in stepsCount, steps and
 * reviewersMap, build the element ids and form field names that are serialized and posted to the
 * ContentApproval endpoints. After a successful add, update or delete, the page reloads so the
 * tables and drop-downs are rebuilt from the server.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Ralmevan_Content_Approval_Plugin_Views_Views_ContentApproval_Index), @"mvc.1.0.view", @"/Ralmevan.Content.Approval.Plugin.Views/Views/ContentApproval/Index.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using EPiServer;
    using EPiServer.Shell;
    using Ralmevan.Content.Approval.Plugin;

    // The Identifier value is the view path ASP.NET Core MVC uses to match this page when the
    // ContentApproval controller renders its Index view, so it has to stay in step with the view's
    // location.
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Ralmevan.Content.Approval.Plugin.Views/Views/ContentApproval/Index.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Ralmevan_Content_Approval_Plugin_Views_Views_ContentApproval_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<Ralmevan.Content.Approval.Plugin.Models.ViewModels.ContentApprovalWorkFlowPluginViewModel>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole page in a single top-to-bottom pass with no awaits. Markup, loops and
        /// the script block are all emitted in document order, so element ids used by the script
        /// must exist in the literals written before or after it in the same response.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The three tabs depend on matching ids: each data-bs-target (#pagetype, #folder,
            // #definition) has to equal the id of a tab-pane written further down, or Bootstrap
            // cannot switch to that pane.
            WriteLiteral("\r\n<style>\r\n    .step {\r\n        margin-top: 1rem;\r\n        margin-bottom: 1rem;\r\n        /*border: 0;\r\n        border-top: 1px solid rgba(0, 0, 0, 0.1);*/\r\n    }\r\n</style>\r\n\r\n<ul class=\"nav nav-tabs\" id=\"myTab\" role=\"tablist\">\r\n    <li class=\"nav-item\" role=\"presentation\">\r\n        <button class=\"nav-link active\" id=\"pagetype-tab\" data-bs-toggle=\"tab\" data-bs-target=\"#pagetype\" type=\"button\" role=\"tab\" aria-controls=\"pagetype\" aria-selected=\"true\">Definitions By Page Type</button>\r\n    </li>\r\n    <li class=\"nav-item\" role=\"presentation\">\r\n        <button class=\"nav-link\" id=\"folder-tab\" data-bs-toggle=\"tab\" data-bs-target=\"#folder\" type=\"button\" role=\"tab\" aria-controls=\"folder\" aria-selected=\"false\">Definitions by Folder</button>\r\n    </li>\r\n    <li class=\"nav-item\" role=\"presentation\">\r\n        <button class=\"nav-link\" id=\"definition-tab\" data-bs-toggle=\"tab\" data-bs-target=\"#definition\" type=\"button\" role=\"tab\" aria-controls=\"definition\" aria-selected=\"false\">Content Approval Definitions</button>\r\n    </li");
            // The modal serves both add and edit. The hidden Id input is empty for a new
            // definition and holds the definition's Identification when editing, so the same
            // serialized form can feed either endpoint. Name here is the definition name, while
            // step names get a numeric suffix (Name1, Name2, ...), which keeps them distinct when
            // the form is serialized.
            WriteLiteral(@">
</ul>

<div class=""tab-content"" id=""myTabContent"">
    <div class=""modal fade"" id=""approvalDefinitionModal"" tabindex=""-1"" role=""dialog"" aria-labelledby=""approvalDefinitionModalLabel"" aria-hidden=""true"">
        <div class=""modal-dialog"" role=""document"">
            <div class=""modal-content"">
                <div class=""modal-header"">
                    <h5 class=""modal-title"" id=""approvalDefinitionModalLabel"">Add content approval definition</h5>
                </div>
                <div class=""modal-body"">
                    <form id=""frmApprovalDefinition"">
                        <div class=""mb-3"">
                            <label for=""Name"">Content Approval Name</label>
                            <input type=""hidden"" class=""form-control"" id=""Id"" name=""Id"" placeholder=""Id""/>
                            <input type=""text"" class=""form-control"" id=""Name"" name=""Name"" placeholder=""Name""/>
                        </div>
                        <div class=""mb-3"">
                       ");
            // The steps-accordion div starts empty and is filled only by addStepToAccordion. The
            // footer shows Add and hides Update by default; clearTextBoxApprovalDefinitions and
            // getApprovalDefinitionByID switch which one is visible, depending on whether the
            // modal is creating or editing.
            WriteLiteral(@"     <div id=""steps-accordion"">
                            </div>
                        </div>
                        <button type=""button"" class=""btn btn-link"" id=""btnAddStep"" onclick=""addStepToAccordion()"">Add Step</button>
                    </form>
                </div>
                <div class=""modal-footer"">
                    <button type=""button"" class=""btn btn-primary"" id=""btnAdd"" onclick=""return AddApprovalDefinition();"">Add</button>
                    <button type=""button"" class=""btn btn-primary"" id=""btnUpdate"" style=""display: none;"" onclick=""UpdateApprovalDefinition();"">Update</button>
                    <button type=""button"" class=""btn btn-secondary"" data-bs-dismiss=""modal"">Close</button>
                </div>
            </div>
        </div>
    </div>
    <div class=""tab-pane fade show active"" id=""pagetype"" role=""tabpanel"" aria-labelledby=""folder-tab"">
        <div class=""m-3"">
");
#nullable restore
#line (99,20)-(110,16) 15 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
          
            // Only the fields inside this form are posted: the hidden page-type keys and the
            // selected definition ids. The folder tab posts to the same action from its own form,
            // so each submit carries just one of the two lists.
            using (Html.BeginForm("UpdateApprovalDefinitionsByPageAndFolders", "ContentApproval", FormMethod.Post))
            {
                

#line default
#line hidden
#nullable disable
            // Table header for the page-type mappings; each body row below pairs one content type
            // with a drop-down of definitions.
            WriteLiteral(@"                <table class=""table"" id=""tblPageTypes"">
                    <thead>
                    <tr>
                        <th scope=""col"">Content Type Name</th>
                        <th scope=""col"">Content Approval Definition</th>
                    </tr>
                    </thead>
                    <tbody>
");
#nullable restore
#line (122,24)-(133,17) 14 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                        
                        // An indexed for loop is used so the lambda expressions inside carry the
                        // index i. The helpers then emit names such as
                        // ApprovalDefinitionsByPageType[0].ContentType and
                        // ApprovalDefinitionsByPageType[1].ApprovalDefinitionDataId, which model
                        // binding turns back into list items on post. With an empty list, only the
                        // header and the submit button are rendered.
                        for (var i = 0; i < Model.ApprovalDefinitionsByPageType.Count; i++)
                        {
                            

#line default
#line hidden
#nullable disable
            WriteLiteral("                        <tr>\r\n                            <td>\r\n                                ");
#nullable restore
#line 136 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                           // The content type key goes back in a hidden field, so each posted row
                           // can be matched to its page type even though it is not editable here.
                           Write(Html.HiddenFor(x => x.ApprovalDefinitionsByPageType[i].ContentType));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                                ");
#nullable restore
#line 137 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                           // The display name also travels as a hidden field, so it is present on
                           // the posted item alongside the key.
                           Write(Html.HiddenFor(x => x.ApprovalDefinitionsByPageType[i].ContentTypeName));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
#line 138 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                                // The visible label falls back to the key when the name is
                                // missing. For example, ContentTypeName "" with ContentType
                                // "ArticlePage" shows "ArticlePage", while ContentTypeName
                                // "Article" shows "Article".
                                var contentTypeLabel = string.IsNullOrEmpty(Model.ApprovalDefinitionsByPageType[i].ContentTypeName) ? Model.ApprovalDefinitionsByPageType[i].ContentType : Model.ApprovalDefinitionsByPageType[i].ContentTypeName;

#line default
#line hidden
#nullable disable
            WriteLiteral("                                ");
#nullable restore
#line 139 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                           // Write HTML-encodes the label, so characters such as < in a type name
                           // appear as text rather than markup.
                           Write(contentTypeLabel);

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                            </td>\r\n                            <td>\r\n                                ");
#nullable restore
#line 141 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                           // Each option's value is a definition's Identification and its text is
                           // its Name. The row's current ApprovalDefinitionDataId is passed as the
                           // selected value, so an existing mapping shows preselected. If that id
                           // matches no option, none is marked selected and the browser shows the
                           // first one.
                           Write(Html.DropDownListFor(x => x.ApprovalDefinitionsByPageType[i].ApprovalDefinitionDataId, new SelectList(Model.ApprovalDefinitions, "Identification", "Name", Model.ApprovalDefinitionsByPageType[i].ApprovalDefinitionDataId)));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                            </td>\r\n                        </tr>\r\n");
#nullable restore
#line 148 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                        }
                        

#line default
#line hidden
#nullable disable
            // The submit button sits inside the page-type form, so it posts only that table's
            // rows.
            WriteLiteral("                    </tbody>\r\n                </table>\r\n                <br/>\r\n                <button type=\"submit\" class=\"btn btn-primary\" id=\"btnUpdateApprovalDefinitionsByPageType\">Update approval definitions by page type</button>\r\n");
#nullable restore
#line 158 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
            }
            

#line default
#line hidden
#nullable disable
            // The folder pane starts hidden (no "show active"); the tab buttons above reveal it.
            WriteLiteral("        </div>\r\n    </div>\r\n    <div class=\"tab-pane fade\" id=\"folder\" role=\"tabpanel\" aria-labelledby=\"folder-tab\">\r\n        <div class=\"m-3\">\r\n");
#nullable restore
#line (162,20)-(174,16) 15 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
          
            // A separate form for folders: submitting here sends only ApprovalDefinitionsByFolder
            // rows to the same update action.
            using (Html.BeginForm("UpdateApprovalDefinitionsByPageAndFolders", "ContentApproval", FormMethod.Post))
            {
                

#line default
#line hidden
#nullable disable
            WriteLiteral(@"                <table class=""table"" id=""tblFolders"">
                    <thead class=""thead-inverse"">
                    <tr>
                        <th>
                            Folder name
                        </th>
                        <th>
                            Content Approval Definition
                        </th>
                    </tr>
                    </thead>

                    <tbody>
");
#nullable restore
#line (187,24)-(208,17) 14 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                        
                        // Same index-based pattern as the page-type table, producing names like
                        // ApprovalDefinitionsByFolder[2].FolderId so the posted rows bind back
                        // into the folder list.
                        for (var i = 0; i < Model.ApprovalDefinitionsByFolder.Count; i++)
                        {
                            

#line default
#line hidden
#nullable disable
            WriteLiteral("                        <tr>\r\n                            <td>\r\n                                ");
#nullable restore
#line 192 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                           // FolderId is the row's key on post and is not shown to the user.
                           Write(Html.HiddenFor(x => x.ApprovalDefinitionsByFolder[i].FolderId));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                                ");
#nullable restore
#line 193 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                           // FolderName is carried back alongside the key as a hidden field.
                           Write(Html.HiddenFor(x => x.ApprovalDefinitionsByFolder[i].FolderName));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n\r\n");
#nullable restore
#line 195 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                                // Builds an indent from the folder's depth so nested folders
                                // appear under their parents in the list order the model provides.
                                var longSpace = "";
                                // Adds three non-breaking spaces per level. For example,
                                // FolderLevel 2 gives six &nbsp; entities, while FolderLevel 0 (or
                                // any value below 1) leaves the string empty and the name is not
                                // indented.
                                for (var j = 0; j < Model.ApprovalDefinitionsByFolder[i].FolderLevel; j++)
                                {
                                    longSpace += "&nbsp;&nbsp;&nbsp;";
                                }

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                                ");
#nullable restore
#line 200 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                           // Html.Raw is required here: a plain Write would encode & as &amp;, and
                           // the entities would show as literal "&nbsp;" text instead of spacing.
                           Write(Html.Raw(longSpace));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                                ");
#nullable restore
#line 201 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                           // The folder name itself goes through Write and is HTML-encoded, unlike
                           // the indent before it.
                           Write(Model.ApprovalDefinitionsByFolder[i].FolderName);

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                            </td>\r\n                            <td>\r\n                                ");
#nullable restore
#line 203 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                           // Same drop-down as the page-type rows: Identification as the value,
                           // Name as the text, and the folder's current definition id preselected.
                           Write(Html.DropDownListFor(x => x.ApprovalDefinitionsByFolder[i].ApprovalDefinitionDataId, new SelectList(Model.ApprovalDefinitions, "Identification", "Name", Model.ApprovalDefinitionsByFolder[i].ApprovalDefinitionDataId)));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                            </td>\r\n                        </tr>\r\n");
#nullable restore
#line 210 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                        }
                        

#line default
#line hidden
#nullable disable
            // Submits only the folder form's rows.
            WriteLiteral("                    </tbody>\r\n                </table>\r\n                <br/>\r\n                <button type=\"submit\" class=\"btn btn-primary\" id=\"btnUpdateApprovalDefinitionsByFolder\">Update approval definitions by folder</button>\r\n");
#nullable restore
#line 220 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
            }
            

#line default
#line hidden
#nullable disable
            // The definitions table body is written empty. It is filled on page load by
            // loadDataContentApprovalDefinitions, so this tab shows nothing until the
            // ListContentApprovalDefinitions request succeeds. The add button resets the modal
            // through clearTextBoxApprovalDefinitions before showing it.
            WriteLiteral("\r\n        </div>\r\n    </div>\r\n    <div class=\"tab-pane fade\" id=\"definition\" role=\"tabpanel\" aria-labelledby=\"definition-tab\">\r\n        <div class=\"m-3\">\r\n            <button type=\"button\" class=\"btn btn-primary\" data-toggle=\"modal\" data-target=\"#approvalDefinitionModal\" onclick=\"clearTextBoxApprovalDefinitions();\">Add new content approval definition</button>\r\n            <br/>\r\n            <br/>\r\n            <table class=\"table\" id=\"tblApprovalDefinitions\" style=\"border-style: None; border-collapse: collapse;\" cellspacing=\"0\">\r\n                <thead class=\"thead-inverse\">\r\n                <tr>\r\n                    <th>\r\n                        Name\r\n                    </th>\r\n                    <th>\r\n                        Actions\r\n                    </th>\r\n                </tr>\r\n                </thead>\r\n\r\n                <tbody id=\"approvalDefinitionsBody\"></tbody>\r\n            </table>\r\n        </div>\r\n\r\n");
#nullable restore
#line (248,18)-(265,16) 14 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
            
            // The success modal and its opening script are written only when the action put a
            // UserMessage in ViewBag; on a normal visit neither exists in the page.
            if (ViewBag.UserMessage != null)
            {
                

#line default
#line hidden
#nullable disable
            WriteLiteral("            <div class=\"modal fade\" id=\"successUpdateModal\" tabindex=\"-1\" role=\"dialog\" aria-labelledby=\"approvalDefinitionModalLabel\" aria-hidden=\"true\">\r\n                <div class=\"modal-dialog\">\r\n                    <div class=\"modal-content\">\r\n                        <div class=\"modal-header\">\r\n                            <button type=\"button\" class=\"close\" data-bs-dismiss=\"modal\">×</button>\r\n                            <h4 class=\"modal-title\" id=\"sucessModalLabel\">Success!!!</h4>\r\n                        </div>\r\n                        <div class=\"modal-body\">\r\n                            <p>");
#nullable restore
#line 258 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
                          // The message goes through Write, so it is HTML-encoded inside the
                          // paragraph.
                          Write(ViewBag.UserMessage);

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\r\n                        </div>\r\n                        <div class=\"modal-footer\">\r\n                            <button type=\"button\" class=\"btn btn-default btn-primary\" data-bs-dismiss=\"modal\">Close</button>\r\n                        </div>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n");
            // Opens the success modal once the DOM is ready, so the user sees the message right
            // after the post-back without clicking anything. It is moved to the body first, as it is
            // written inside the definitions tab, which is hidden on the other tabs.
            WriteLiteral("            <script>\r\n                $(document).ready(function() {\r\n                    $(\'#successUpdateModal\').appendTo(\'body\').modal(\'show\');\r\n                });\r\n            </script>\r\n");
#nullable restore
#line 279 "D:\RalmevanRepo\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin\Ralmevan.Content.Approval.Plugin.Views\Views\ContentApproval\Index.cshtml"
            }
            

#line default
#line hidden
#nullable disable
            // Page-wide editor state: stepsCount is the highest step number handed out, steps
            // lists step numbers, and reviewersMap maps a step number to an array of its reviewer
            // numbers. These numbers become id and name suffixes (Step3, Name3, RolOrUserName3_2),
            // so every function that looks up fields depends on them. On load, the list endpoint
            // is read with GET, and entries named "None" are left out of the table.
            WriteLiteral(@"    </div>
</div>

<!-- Modal -->


<script>
    var stepsCount = 0;
    var steps = [];
    var reviewersMap = new Map();

    $(document).ready(function () {
        loadDataContentApprovalDefinitions();
    });

    function loadDataContentApprovalDefinitions() {
        $.ajax({
            url: ""/ContentApproval/ListContentApprovalDefinitions"",
            type: ""GET"",
            contentType: ""application/json;charset=utf-8"",
            dataType: ""json"",
            success: function (result) {
                var html = '';
                console.log(result);
                $.each(result, function (key, item) {
                    console.log(key, item);
                    if (item.Name !== ""None"") {
                        var checked = item.UserInitialized ? ""checked"" : """";
                        var userToInitialize = item.UserToInitialize !== null ? item.UserToInitialize : """";
                        var userComment = item.UserComment !== null ? item.UserComment : ");
            // The name is escaped by setting it as a div's text and reading back its HTML before
            // it is concatenated into the row. Identification is placed inside the onclick
            // strings, so Edit and Delete pass it back to the server. addStepToAccordion
            // increments stepsCount first, so the first step is 1, not 0.
            WriteLiteral("\"\";\r\n\r\n                        html += \'<tr>\';\r\n                        html += \'<td>\' + $(\'<div>\').text(item.Name).html() + \'</td>\';\r\n                        html += \'<td><a href=\"#\" onclick=\"return getApprovalDefinitionByID(\\\'\' + item.Identification + \'\\\')\">Edit</a> | <a href=\"#\" onclick=\"DeleteApprovalDefinition(\\\'\' + item.Identification + \'\\\')\">Delete</a></td>\';\r\n                        html += \'</tr>\';\r\n                    }\r\n                });\r\n\r\n                $(\'#approvalDefinitionsBody\').html(html);\r\n            },\r\n\r\n            error: function (errorMessage) {\r\n                if (errorMessage) {\r\n                    console.log(\"ListContentApprovalDefinitions: \" + errorMessage.responseText);\r\n                }\r\n            }\r\n        });\r\n    }\r\n\r\n    function addStepToAccordion() {\r\n        stepsCount += 1;\r\n        steps.push(stepsCount);\r\n\r\n        let step = \'<div id=\"Step\' + stepsCount + \'\" class=\"step\">\' +\r\n            \'<h2 style=\"display: inline\">Step</h2>\' + \'&nbsp;&nbsp; <a href=\"#\" class=\"link-danger\" onclick");
            // Each step's wrapper, name input, reviewer container and Add Reviewer button carry
            // the same step number. That is how later lookups such as $('#Name' + i) and
            // $('#steps-reviewers' + stepId) find them.
            WriteLiteral(@"=""deleteStepFromAccordion(' + stepsCount + ')"">[Delete]</a>' +
            '<div>' +
            '<div class=""mb-3"">' +
            '<label for=""Name' + stepsCount + '"">Content Approval Step Name</label>' +
            '<input type=""text"" class=""form-control"" id=""Name' + stepsCount + '"" name=""Name' + stepsCount + '"" placeholder=""Step Name"" />' +
            '</div>' +
            '<div class=""mb-3"">' +
            '<div id=""steps-reviewers' + stepsCount + '"">' +
            '</div>' +
            '</div>' +
            '<input id=""btnAddReviewer' + stepsCount + '"" type=""button"" class=""btn btn-outline-primary btn-sm"" onclick=""addReviewerToStep(' + stepsCount + ')"" value=""Add Reviewer"" />&nbsp;&nbsp;' +
            //'<input id=""btnDeleteStep' + stepsCount + '"" type=""button"" class=""btn btn-outline-danger btn-sm"" onclick=""deleteStepFromAccordion(' + stepsCount + ')"" value=""Delete Step"" />' +
            '</div>' +
            '</div>';

        $('#steps-accordion').append(step);
    }

    fun");
            // Removes the step's element and its entry in reviewersMap, so its reviewers no longer
            // count. Each later step, with its reviewers, moves down one number, so the steps stay
            // numbered 1 to stepsCount, as validation and the server read them. For example,
            // deleting step 1 of 3 leaves steps 1 and 2, and the next step gets 3.
            // addReviewerToStep gives a step's first reviewer number 1 and each later one the last
            // number plus one. For example, [1, 2] becomes [1, 2, 3], and an emptied array []
            // starts again at 1.
            WriteLiteral(@"ction deleteStepFromAccordion(stepId) {
        var index = steps.indexOf(stepId);
        if (index > -1) {
            steps.splice(index, 1);
        }

        $('#Step' + stepId).remove();
        if (reviewersMap.has(stepId)) {
            reviewersMap.delete(stepId);
        }
        for (var i = stepId + 1; i <= stepsCount; i++) {
            var number = new RegExp('([A-Za-z(-])' + i + '(?![0-9])', 'g');
            $('#Step' + i).find('[id], [name], [for], [onclick]').addBack().each(function () {
                for (var attribute of ['id', 'name', 'for', 'onclick']) {
                    if (this.hasAttribute(attribute)) {
                        this.setAttribute(attribute, this.getAttribute(attribute).replace(number, '$1' + (i - 1)));
                    }
                }
            });
            if (reviewersMap.has(i)) {
                reviewersMap.set(i - 1, reviewersMap.get(i));
                reviewersMap.delete(i);
            }
        }
        stepsCount -= 1;
        steps = steps.map(function (step) { return step > stepId ? step - 1 : step; });
    }

    function addReviewerToStep(stepId) {
        if (!reviewersMap.has(stepId)) {
            reviewersMap.set(stepId, [1]);
        } else {
            let array = reviewersMap.get(stepId);

            let newValue = array[array.length - 1] === undefined ? 1 : array[array.length - 1] + 1;
            array.push(newValue);

            reviewersMap.set(stepId, array);
        }

        let lastValue = reviewersMap.get(stepId)[reviewersMap.get(stepId).length - 1];
        let reviewer = '<div id=""Reviewer' + stepId + ""_"" + lastValue + '"">' +
            '<h4 style=""display: inline"">Reviewer</h4>' + '&nbsp;&nbsp; <a href=""#"" class=""link-d");
            // Reviewer ids and names combine step and reviewer numbers with an underscore. For
            // example, step 2's third reviewer gets RolOrUserName2_3 and ReviewerType2_3. The
            // select posts either ROLE or USER as the reviewer type.
            WriteLiteral(@"anger"" onclick=""deleteReviewerFromStep(' + stepId + ',' + lastValue + ')"">[Delete]</a>' +
            '<div>' +
            '<div class=""mb-3"">' +
            '<label for=""RolOrUserName' + stepId + ""_"" + lastValue + '"">Content Approval Reviewer</label>' +
            '<input type=""text"" class=""form-control"" id=""RolOrUserName' + stepId + ""_"" + lastValue + '"" name=""RolOrUserName' + stepId + ""_"" + lastValue + '"" placeholder=""Rol or User Name"" />' +
            '</div>' +
            '<div class=""mb-3"">' +
            '<label for=""ReviewerType' + stepId + ""_"" + lastValue + '"">Reviewer Type &nbsp;&nbsp;</label>' +
            '<select id=""ReviewerType' + stepId + ""_"" + lastValue + '"" name=""ReviewerType' + stepId + ""_"" + lastValue + '"">' +
            '<option value=""ROLE"">Role</option>' +
            '<option value=""USER"">User</option>' +
            '</select>' +
            '</div>' +
            '<div class=""mb-3"">' +
            //'<input id=""btnDeleteReviewer' + stepsCount + '"" type=""button"" cla");
            // Appends the reviewer block into its step's container. deleteReviewerFromStep drops
            // the number from the step's array and removes the element; numbers are not
            // renumbered. For example, deleting reviewer 2 from [1, 2, 3] leaves [1, 3], and the
            // next reviewer gets 4. clearTextBoxApprovalDefinitions zeroes all numbering state and
            // empties the accordion, so the next step is 1 again.
            WriteLiteral(@"ss=""btn btn-outline-danger btn-sm"" onclick=""deleteReviewerFromStep(' + stepId + ',' + lastValue + ')"" value=""Delete Reviewer"" />&nbsp;&nbsp;' +
            '</div>' +
            '</div>' +
            '</div>';

        $('#steps-reviewers' + stepId).append(reviewer);
    }
    
    function deleteReviewerFromStep(stepId, reviewerId) {
        var array = reviewersMap.get(stepId);
        var index = array.indexOf(reviewerId);
        if (index > -1) {
            array.splice(index, 1);
        }

        reviewersMap.set(stepId, array);
        $('#Reviewer' + stepId + ""_"" + reviewerId).remove();
    }

    function clearTextBoxApprovalDefinitions() {
        stepsCount = 0;
        steps = [];
        reviewersMap = new Map();
        $('#Id').val("""");
        $('#Name').val("""");
        $('#UserToInitialize').val("""");
        $('#UserComment').val("""");
        $('#UserInitialized').attr('checked', false);
        $('#UserInitialized').prop('checked', false);
        $(""#UserT");
            // Checking UserInitialized enables the two user fields, and unchecking disables and
            // clears them. The Add button is shown and Update hidden, which marks the modal as
            // being in create mode before it opens.
            WriteLiteral(@"oInitialize"").prop('disabled', true);
        $(""#UserComment"").prop('disabled', true);
        $('#UserToInitialize').css('border-color', 'lightgrey');
        $('#UserComment').css('border-color', 'lightgrey');
        $('#steps-accordion').empty();
        $('#btnUpdate').hide();
        $('#btnAdd').show();

        $('#UserInitialized').change(function () {
            if ($(this).is("":checked"")) {
                $(""#UserToInitialize"").prop('disabled', false);
                $(""#UserComment"").prop('disabled', false);
            } else {
                $(""#UserToInitialize"").prop('disabled', true);
                $(""#UserComment"").prop('disabled', true);
                $('#UserToInitialize').val("""");
                $('#UserComment').val("""");
            }
        });

        $(""#approvalDefinitionModal"").modal(""show"");
    }

    function getApprovalDefinitionByID(id) {
        clearTextBoxApprovalDefinitions();
        $('#Id').css('border-color', 'lightgrey');
        $");
            // Loading a definition for editing starts from a cleared modal, so the step and
            // reviewer numbers rebuilt from the response begin at 1. The id is posted as form
            // data, and the returned JSON supplies Identification, Name and the optional user
            // fields; null or undefined values become empty strings.
            WriteLiteral(@"('#Name').css('border-color', 'lightgrey');

        $.ajax({
            url: ""/ContentApproval/GetApprovalDefinitionById"",
            data: ""id="" + id + """",
            type: ""POST"",
            dataType: ""json"",

            success: function (result) {
                $('#Id').val(result.Identification);
                $('#Name').val(result.Name);
                $('#UserToInitialize').val(result.UserToInitialize === null || result.UserToInitialize === undefined ? """" : result.UserToInitialize);
                $('#UserComment').val(result.UserComment === null || result.UserComment === undefined ? """" : result.UserComment);

                $('#UserInitialized').change(function () {
                    if ($(this).is("":checked"")) {
                        $(""#UserToInitialize"").prop('disabled', false);
                        $(""#UserComment"").prop('disabled', false);
                    } else {
                        $(""#UserToInitialize"").prop('disabled', true);
                   ");
            // The checkbox state comes from result.UserInitialized, and the two user fields are
            // enabled or disabled to match it, so the modal opens consistent with the saved
            // definition.
            WriteLiteral(@"     $(""#UserComment"").prop('disabled', true);
                        $('#UserToInitialize').val("""");
                        $('#UserComment').val("""");
                    }
                });

                $('#UserInitialized').attr('checked', result.UserInitialized);
                $('#UserInitialized').prop('checked', result.UserInitialized);

                if (!result.UserInitialized) {
                    $(""#UserToInitialize"").prop('disabled', true);
                    $(""#UserComment"").prop('disabled', true);
                    $('#UserToInitialize').val("""");
                    $('#UserComment').val("""");
                } else {
                    $(""#UserToInitialize"").prop('disabled', false);
                    $(""#UserComment"").prop('disabled', false);
                }

                loadStepsAndReviewersInformationFromResponse(result);
                $('#approvalDefinitionModal').modal('show');
                $('#btnUpdate').show();
                $('#btnAd");
            // Switches the modal into edit mode by showing Update and hiding Add.
            // getApprovalDefinitionByID returns false so the Edit link's href="#" is not followed.
            // Steps are rebuilt in response order: the i-th step is created as number i + 1 and
            // the j-th reviewer as j + 1. This holds because the state was just cleared, so the
            // ids Name(i+1) and RolOrUserName(i+1)_(j+1) exist when the values are set.
            WriteLiteral(@"d').hide();
            },

            error: function (errorMessage) {
                console.log(""GetApprovalDefinitionById: "" + errorMessage.responseText);
            }
        });

        return false;
    }

    function loadStepsAndReviewersInformationFromResponse(result) {
        var steps = result.ApprovalDefinitionStepsData;
        for (var i = 0; i < steps.length; i++) {
            addStepToAccordion();
            $('#Name' + (i + 1)).val(steps[i].Name);

            var reviewers = steps[i].ApprovalDefinitionReviewersData;
            for (var j = 0; j < reviewers.length; j++) {
                addReviewerToStep(i + 1);
                $('#RolOrUserName' + (i + 1) + '_' + (j + 1)).val(reviewers[j].UserOrRolName);
                $('#ReviewerType' + (i + 1) + '_' + (j + 1)).val(reviewers[j].ReviewerType);
            }
        }
    }

    function AddApprovalDefinition() {
        var res = validateApprovalDefinition();
        if (res === false) {
            r");
            // Validation runs before anything is sent, and a failed check leaves the modal open
            // with red borders. The serialized form contains Id, Name and every suffixed step and
            // reviewer field. On success the page reloads, so the new definition also appears in
            // both tables' drop-downs.
            WriteLiteral(@"eturn false;
        }

        var data = $('#frmApprovalDefinition').serialize();

        $.ajax({
            url: ""/ContentApproval/AddApprovalDefinition"",
            data: data,
            type: ""POST"",
            dataType: ""json"",

            success: function (result) {
                $('#approvalDefinitionModal').modal('hide');
                location.reload();
            },

            error: function (errorMessage) {
                console.log(""AddApprovalDefinition: "" + errorMessage.responseText);
            }
        });
    }

    function UpdateApprovalDefinition() {
        var res = validateApprovalDefinition();
        if (res === false) {
            return false;
        }

        var data = $('#frmApprovalDefinition').serialize();

        $.ajax({
            url: ""/ContentApproval/UpdateApprovalDefinition"",
            data: data,
            type: ""POST"",
            dataType: ""json"",

            success: function (result) {
            ");
            // The update follows the same path as add but posts to UpdateApprovalDefinition; the
            // non-empty Id identifies which definition to change. Delete asks for confirmation
            // first. The server answers with a string, and a reply starting with "Failed" is only
            // logged, leaving the page unchanged. Any other reply reloads the page.
            WriteLiteral(@"    loadDataContentApprovalDefinitions();
                $('#approvalDefinitionModal').modal('hide');
                location.reload();
            },

            error: function (errorMessage) {
                console.log(""UpdateApprovalDefinition: "" + errorMessage.responseText);
            }
        });
    }

    function DeleteApprovalDefinition(id) {
        var ans = confirm(""Are you sure you want to delete this Record?"");
        if (ans) {
            $.ajax({
                url: ""/ContentApproval/DeleteApprovalDefinition"",
                data: ""id="" + id + """",
                type: ""POST"",
                dataType: ""json"",
                success: function (result) {
                    if (result.substr(0, 6) === ""Failed"") {
                        console.log(""DeleteApprovalDefinition (success): "" + result);
                    } else {
                        loadDataContentApprovalDefinitions();
                        location.reload();
                    }
    ");
            // Marks the definition name red when it is empty or only spaces. Only when
            // UserInitialized is checked are the two user fields checked the same way.
            WriteLiteral(@"            },
                error: function (errorMessage) {
                    console.log(""DeleteApprovalDefinition: "" + errorMessage.responseText);
                }
            });
        }
    }

    function validateApprovalDefinition() {
        var pattern = /^(http(s)?:\/\/)?(www\.)?[a-z0-9]+([\-\.]{1}[a-z0-9]+)*\.[a-z]{2,5}(:[0-9]{1,5})?(\/.*)?$/;

        var isValid = true;
        if ($('#Name').val().trim() === """") {
            $('#Name').css('border-color', 'Red');
            isValid = false;
        }
        else {
            $('#Name').css('border-color', 'lightgrey');
        }

        if ($('#UserInitialized').is("":checked"")) {
            if ($('#UserToInitialize').val().trim() === """") {
                $('#UserToInitialize').css('border-color', 'Red');
                isValid = false;
            }
            else {
                $('#UserToInitialize').css('border-color', 'lightgrey');
            }

            if ($('#UserComment').val().trim() ");
            // Step names are checked by number from 1 to stepsCount, and each step's reviewers by
            // the numbers in its reviewersMap array. The first empty one is marked red and the loop
            // stops there, so at most one step name is flagged per attempt.
            WriteLiteral(@"=== """") {
                $('#UserComment').css('border-color', 'Red');
                isValid = false;
            }
            else {
                $('#UserComment').css('border-color', 'lightgrey');
            }
        }

        for (var i = 1; i <= stepsCount; i++) {
            if ($('#Name' + i).val().trim() === """") {
                $('#Name' + i).css('border-color', 'Red');
                isValid = false;
                break;
            }
            else {
                $('#Name' + i).css('border-color', 'lightgrey');
            }

            for (var j of reviewersMap.get(i) || []) {
                if ($('#RolOrUserName' + i + ""_"" + j).val().trim() === """") {
                    $('#RolOrUserName' + i + ""_"" + j).css('border-color', 'Red');
                    isValid = false;
                    break;
                }
                else {
                    $('#RolOrUserName' + i + ""_"" + j).css('border-color', 'lightgrey');
                }
    ");
            // Returns true only when no checked field was empty; the add and update functions send
            // nothing when it returns false.
            WriteLiteral(@"        }
        }

        return isValid;
    }
</script>");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// These properties are filled in by ASP.NET Core MVC through RazorInject before
        /// ExecuteAsync runs, so they are ready for use inside it.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        /// <summary>
        /// Html is typed to the page's view model, which is what allows the lambda expressions such
        /// as x =&gt; x.ApprovalDefinitionsByFolder[i].FolderId to produce the indexed field names.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<Ralmevan.Content.Approval.Plugin.Models.ViewModels.ContentApprovalWorkFlowPluginViewModel> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
