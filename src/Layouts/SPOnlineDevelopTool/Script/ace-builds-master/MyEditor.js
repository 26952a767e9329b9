// 在#editor中创建ACE编辑器，载入hfHtml中保存的代码
var editor = ace.edit("editor");
editor.setValue(hfHtml.val(), -1);

// 保存按钮提交前：把编辑器中的代码写回hfHtml
function beforeSubmit() {
    hfHtml.val(editor.getValue());
    return true;
}
