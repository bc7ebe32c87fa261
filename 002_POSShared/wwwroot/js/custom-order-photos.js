// Photo processor for the custom order photo picker: reads the photos chosen in an <input type=file>,
// scales each down and encodes it as a JPEG of at most 1 MB, and hands the bytes to .NET in chunks.
const maxBytes = 1024 * 1024;
const chunkBytes = 12 * 1024;
const prepared = new WeakMap();

async function toJpeg(file) {
    const bitmap = await createImageBitmap(file);
    let edge = 2048, quality = 0.85;
    for (;;) {
        const scale = Math.min(1, edge / Math.max(bitmap.width, bitmap.height));
        const canvas = document.createElement('canvas');
        canvas.width = Math.max(1, Math.round(bitmap.width * scale));
        canvas.height = Math.max(1, Math.round(bitmap.height * scale));
        const context = canvas.getContext('2d');
        // Transparent parts become white, as JPEG has no transparency.
        context.fillStyle = '#fff';
        context.fillRect(0, 0, canvas.width, canvas.height);
        context.drawImage(bitmap, 0, 0, canvas.width, canvas.height);
        const blob = await new Promise(resolve => canvas.toBlob(resolve, 'image/jpeg', quality));
        if (blob.size <= maxBytes) return new Uint8Array(await blob.arrayBuffer());
        // Lowers the quality first, then the size.
        if (quality > 0.55) quality -= 0.15; else edge = Math.round(edge * 0.75);
    }
}

export async function prepare(input, slots, maxOriginalMb) {
    const photos = [], results = [], errors = [];
    for (const file of Array.from(input.files ?? []).slice(0, slots)) {
        if (!file.type.startsWith('image/')) { errors.push(`${file.name} is not a photo.`); continue; }
        if (file.size > maxOriginalMb * 1024 * 1024) { errors.push(`${file.name} is larger than ${maxOriginalMb} MB.`); continue; }
        let bytes;
        try { bytes = await toJpeg(file); }
        catch { errors.push(`${file.name} could not be read as a photo.`); continue; }
        results.push({ size: bytes.length, index: photos.length, name: file.name });
        photos.push(bytes);
    }
    prepared.set(input, photos);
    return { results, errors };
}

export function getChunk(input, index, offset) {
    const part = prepared.get(input)[index].subarray(offset, offset + chunkBytes);
    let text = '';
    for (const byte of part) text += String.fromCharCode(byte);
    return btoa(text);
}

export function release(input) {
    prepared.delete(input);
    input.value = '';
}
