// Downloads of the subscription pages through the host's posPrint.downloadText: the collections
// CSV and invoice PDFs (sent as base64) and the printable receipt copy (HTML). The file name gets
// its extension here.
const bytes = base64 => Uint8Array.from(atob(base64), c => c.charCodeAt(0));

export function downloadCsv(base64, name) {
    window.posPrint.downloadText(`${name}.csv`, bytes(base64), 'text/csv');
}

export function downloadPdf(base64, name) {
    window.posPrint.downloadText(`${name}.pdf`, bytes(base64), 'application/pdf');
}

export function downloadReceipt(html, name) {
    window.posPrint.downloadText(`${name}.html`, html, 'text/html');
}
